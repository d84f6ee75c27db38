/*
 * Records and checks a user activation in the current user's registry. ActivateUser stores an
 * encrypted string of the current time followed by the user name, then raises UserActivated;
 * IsActivatedUser decrypts that value once and caches the name it finds.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace Phistory
{
	class AuthorityProvider
	{
		public event EventHandler UserActivated;
		/// <summary>
		/// Set after the first lookup, whether it succeeded or not, so later IsActivatedUser calls
		/// skip the registry.
		/// </summary>
		private Boolean IsActivatedUserChecked;
		public String ActivatedUserName;

		public void ActivateUser(String userName)
		{
		    SetPhistoryReg(App.REG_KEY_PASS, Util.EncryptString((DateTime.Now).ToString(App.DEFAULT_FULL_DATE_FORMAT) + userName, Util.GetAssemblyProductName()));
			this.ActivatedUserName = userName;
			this.IsActivatedUserChecked = true;

			this.UserActivated(this, new EventArgs());
		}

		public Boolean IsActivatedUser()
		{
			if (this.IsActivatedUserChecked == false)
			{
				try
				{
					// The name follows the time prefix, so as many leading characters are dropped
					// as the format pattern has. Any exception here, such as from an absent
					// registry key, leaves the name unset.
					this.ActivatedUserName = Util.DecryptString(GetPhistoryReg(App.REG_KEY_PASS), Util.GetAssemblyProductName()).Substring(App.DEFAULT_FULL_DATE_FORMAT.Length);
					this.IsActivatedUserChecked = true;
				}
				catch (Exception)
				{
					this.IsActivatedUserChecked = true;
				}
			}

			return (this.ActivatedUserName != null);
		}

		private static void SetPhistoryReg(String key, String value) 
		{
			RegistryKey sub = Registry.CurrentUser.CreateSubKey("Software\\" + Util.GetAssemblyCompanyName() + "\\" + Util.GetAssemblyProductName());
			sub.SetValue(key, value);
			sub.Close();
		}

		private static String GetPhistoryReg(String key) 
		{
			RegistryKey sub = Registry.CurrentUser.OpenSubKey("Software\\" + Util.GetAssemblyCompanyName() + "\\" + Util.GetAssemblyProductName(), false);
			String value = (String)sub.GetValue(key);
			sub.Close();
			return value;
		}
	}
}
