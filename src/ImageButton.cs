/*
 * Turns an Image into a clickable control. A left press records its position. A release within 3
 * units of that position on both axes calls Click, unless IsDisable is set. Every mouse button,
 * move and wheel event is marked handled, so none of them routes on to parent elements.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Phistory
{
    class ImageButton : System.Windows.Controls.Image
    {
 
        /// <summary>
        /// Plain delegate field rather than a routed event; it is called with the button as sender
        /// and a new RoutedEventArgs.
        /// </summary>
        public RoutedEventHandler Click = null;
    
        private bool _IsDisable = false;
        /// <summary>
        /// When true, releases never call Click and entering shows no hand cursor, but events are
        /// still marked handled.
        /// </summary>
        public bool IsDisable
        {
            get { return this._IsDisable; }
            set { this._IsDisable = value; }
        }
    
        /// <summary>
        /// 左ボタンを押した場所
        /// </summary>
        private Point MouseLeftButtonDownPoint = new Point();
    
    
        /// <summary>
        /// マウスカーソルがイメージ内に入ったらカーソルを変更する
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (!this.IsDisable)
            {
                this.Cursor = Cursors.Hand;
            }
        }
    
    
        /// <summary>
        /// マウスカーソルがイメージ内から出てきたらカーソルを戻す
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // The arrow is restored whether or not the button is disabled.
            this.Cursor = Cursors.Arrow;
        }
    
    
        /// <summary>
        /// 左ボタンを押したらマウスの座標を保存しておく
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.MouseLeftButtonDownPoint = e.GetPosition(this);
            e.Handled = true;
        }
    
    
        /// <summary>
        /// 左ボタンを押してマウスをイメージ内で離したら
        /// Clickが設定されていればイベントを発生させる。
        /// 押した座標と比較して離した地点が狭い範囲をであるか見ます（ほんのちょっとマウスがブレて座標が違うことがある）
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!this.IsDisable)
            {
                // GetPosition returns device-independent units. Example: a press at (10, 10) and a
                // release at (12, 13) fire Click, while a release at (14, 10) does not.
                if (Math.Abs(this.MouseLeftButtonDownPoint.X - e.GetPosition(this).X) <= 3
                    && Math.Abs(this.MouseLeftButtonDownPoint.Y - e.GetPosition(this).Y) <= 3)
                {
                    if (this.Click != null)
                    {
                        this.Click.Invoke(this, new RoutedEventArgs());
                    }
                }
            }

            // Handled even when disabled or moved too far, so the release never reaches a parent.
            e.Handled = true;
        }
    
    
        /// <summary>
        /// マウスが移動したときの処理
        /// イメージの左ボタンを押してマウスが移動したら、
        /// 親コントールを使用してドラッグアンドドロップ処理を該当したりしてしまうため泣
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            e.Handled = true;
        }
    
    
        /// <summary>
        /// 右ボタンは何もしない
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            e.Handled = true;
        }
    
    
        /// <summary>
        /// 右ボタンは何もしない
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            e.Handled = true;
        }
    
    
        /// <summary>
        /// マウスホイールに反応しない
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            e.Handled = true;
        }
    }
}
