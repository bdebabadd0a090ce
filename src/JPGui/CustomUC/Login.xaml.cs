using System;
using System.Linq;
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
        /// Stays false unless the typed password matches the stored one; read it after the window
        /// closes.
        /// </summary>
        public bool success;
        string _subkey = @"SOFTWARE\SyviLix\EvtaRix";

        private void OnButtonClick_Login(object sender, RoutedEventArgs e)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(_subkey);
            // A missing registry key or a missing "password" value fails silently and leaves the
            // window open.
            if (key == null)
            {
                success = false;
                return;
            }
            string[] aNames = key.GetValueNames();

            if (aNames.Contains("password") == true)
            {
                string regPassword = (string)key.GetValue("password");
                if (regPassword == PasswordBox_Password.Password)
                {
                    success = true;
                    // The window closes only on a match; a mismatch clears the box for another
                    // try.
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

        private void PasswordBox_Password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter runs the same check as the button.
                OnButtonClick_Login(sender, e);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox_Password.Focus();
        }
    }
}
