/*
 * Holds a timed text entry whose equality and hash code depend only on Text, while ToString prints
 * the inherited Time value.
 */
using System;

namespace Phistory {
    class Index : TimeOwner{
        public string Text { get;set; }

        public Index(long time, string text) {
            this.Time = time;
            this.Text = text;
        }

        public override int GetHashCode() {
            return this.Text.GetHashCode();
        }

        public override bool Equals(object obj) {
            return Text.Equals((obj as Index).Text);
        }

        public override string ToString() {
            return Time.ToString();
        }
    }
}
