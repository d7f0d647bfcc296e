using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for Register.xaml: keeps the registration code the user received in License.dat,
    /// the file the licence check at Connect reads. The check itself stays the only gate.
    /// </summary>
    public partial class Register : Window
    {
        public Register()
        {
            InitializeComponent();
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            string code = txtCpuID.Text.Trim();
            if (code == "")
            {
                MessageBox.Show("Please enter the registration code.");
                return;
            }

            try
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "License.dat", code + Environment.NewLine);
            }
            catch (Exception aE)
            {
                MessageBox.Show(aE.Message, "Writing File Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            MessageBox.Show("Registration code saved. It is verified when you connect to an instrument (Connect...).");
            this.Close();
        }

        private void btn_closeWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
