/*
 * Gates entry behind a password stored under a machine-wide registry key. A login click or the
 * Enter key reads the stored value and hashes the typed password with PBKDF2-SHA256, using the
 * stored salt. A match sets success and closes the window; a mismatch shows a warning and clears
 * the box. HashPassword builds stored values as the prefix, then the Base64 salt, a colon and the
 * Base64 hash.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read by the caller after the window closes; only a matching password sets it true.
        /// </summary>
        public bool success;
        string _subkey = @"SOFTWARE\SyviLix\EvtaRix";

        private void OnButtonClick_Login(object sender, RoutedEventArgs e)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(_subkey);
            // A missing key leaves the window open with success false and shows no message.
            if (key == null)
            {
                success = false;
                return;
            }
            string[] aNames = key.GetValueNames();

            // Without a password value the attempt fails silently and the window stays open.
            if (aNames.Contains("password") == true)
            {
                string regPassword = (string)key.GetValue("password");
                if (_VerifyPassword(PasswordBox_Password.Password, regPassword))
                {
                    success = true;
                    this.Close();
                }
                else
                {
                    success = false;
                    System.Windows.MessageBox.Show("Incorrect password !!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    PasswordBox_Password.Clear();
                }
            }
            else
                success = false;

        }

        private const string _hashPrefix = "pbkdf2:";

        /// <summary>
        /// The form the password is stored in: a random salt and the PBKDF2 hash of the password,
        /// so the registry holds no plain text.
        /// </summary>
        public static string HashPassword(string password)
        {
            // A fresh salt on each call gives a different string each time, so verifying must
            // reuse the stored salt.
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return _hashPrefix + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(_Hash(password, salt));
        }

        public static bool IsHashed(string stored)
        {
            return stored != null && stored.StartsWith(_hashPrefix);
        }

        private static bool _VerifyPassword(string password, string stored)
        {
            // Values without the prefix, including null, are rejected rather than compared as
            // plain text.
            if (!IsHashed(stored))
                return false;
            // Base64 never contains a colon, so the split cleanly separates the salt from the
            // hash.
            string[] parts = stored.Substring(_hashPrefix.Length).Split(':');
            return _Hash(password, Convert.FromBase64String(parts[0])).SequenceEqual(Convert.FromBase64String(parts[1]));
        }

        private static byte[] _Hash(string password, byte[] salt)
        {
            // The iteration count, algorithm and 32-byte length must match the ones used to make
            // stored hashes, or no password will verify.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(32);
            }
        }

        private void PasswordBox_Password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OnButtonClick_Login(sender, e);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox_Password.Focus();
        }
    }
}
