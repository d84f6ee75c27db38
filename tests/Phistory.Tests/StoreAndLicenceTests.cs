/*
 * FileDataStore keeps keyed byte arrays in a map file and a data file, both named after the store,
 * in the setting folder. A second store with the same name reads them back once the first has been
 * finalized. AuthorityProvider keeps the activated user in the HKCU registry value Pass, under
 * Software, the assembly company name and the product name. Its test saves any value already there
 * and puts it back afterwards.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Xunit;

namespace Phistory.Tests
{
    public class FileDataStoreTests : IDisposable
    {
        /// <summary>
        /// A fresh name keeps these files apart from the application's own stores and from other
        /// runs.
        /// </summary>
        private readonly string name = "test-" + Guid.NewGuid();

        public void Dispose()
        {
            // The store saves its map when it is finalized, so it is finalized before the files go.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The store names its files as FileDataStore does.
            File.Delete(Util.GetSettingPath() + "\\" + name + ".map");
            File.Delete(Util.GetSettingPath() + "\\" + name + ".dat");
        }

        /// <summary>
        /// NoInlining keeps the store local inside this method's frame. Once the method returns the
        /// store is unreachable, so the test's GC.Collect can finalize it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillAndDrop()
        {
            FileDataStore store = new FileDataStore(name);
            store.Add("a/0/120", new byte[] { 1, 2, 3 });
            store.Add("b/0/120", new byte[] { 4, 5 });
            store.Add("c/0/120", new byte[] { 6 });
            // After removal, Contains is false and Get gives null for that key.
            store.Remove("c/0/120");

            Assert.Equal(new byte[] { 4, 5 }, store.Get("b/0/120"));
            Assert.True(store.Contains("a/0/120"));
            Assert.False(store.Contains("c/0/120"));
            Assert.Null(store.Get("c/0/120"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadBack()
        {
            FileDataStore store = new FileDataStore(name);
            Assert.Equal(new byte[] { 1, 2, 3 }, store.Get("a/0/120"));
            Assert.Equal(new byte[] { 4, 5 }, store.Get("b/0/120"));
            Assert.False(store.Contains("c/0/120"));
        }

        [Fact]
        public void KeepsWhatWasStoredForTheNextInstance()
        {
            FillAndDrop();
            // Collecting and waiting lets the first store's finalizer save its map before the
            // second store opens the files.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            ReadBack();
        }
    }

    public class AuthorityProviderTests : IDisposable
    {
        /// <summary>
        /// This is the same path the provider writes, as the read after activation shows.
        /// </summary>
        private readonly string keyPath = "Software\\" + Util.GetAssemblyCompanyName() + "\\" + Util.GetAssemblyProductName();
        private readonly object saved;

        public AuthorityProviderTests()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                saved = key.GetValue(App.REG_KEY_PASS);
                // Deleting the value starts the test unactivated. Passing false makes DeleteValue
                // not throw when the value is missing.
                key.DeleteValue(App.REG_KEY_PASS, false);
            }
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                // Puts back the value saved before the test, or removes the one the test wrote.
                if (saved != null)
                {
                    key.SetValue(App.REG_KEY_PASS, saved);
                }
                else
                {
                    key.DeleteValue(App.REG_KEY_PASS, false);
                }
            }
        }

        [Fact]
        public void AnActivatedNameIsReadBackByTheNextStart()
        {
            // With no registry value, a new provider is not activated.
            Assert.False(new AuthorityProvider().IsActivatedUser());

            AuthorityProvider provider = new AuthorityProvider();
            int activated = 0;
            provider.UserActivated += (sender, e) => activated++;
            provider.ActivateUser("Taro Yamada");
            Assert.Equal(1, activated);
            Assert.True(provider.IsActivatedUser());

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                // The registry value must not contain the first name as plain text.
                Assert.DoesNotContain("Taro", (string)key.GetValue(App.REG_KEY_PASS));
            }

            AuthorityProvider next = new AuthorityProvider();
            Assert.True(next.IsActivatedUser());
            // A new provider reads the registry value back and recovers the full name.
            Assert.Equal("Taro Yamada", next.ActivatedUserName);
        }
    }
}
