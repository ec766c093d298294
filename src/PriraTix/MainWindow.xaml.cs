using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Reflection;
using System.Windows.Input;
using System.Net.NetworkInformation;
using H.NotifyIcon;
using H.NotifyIcon.Core;
using Microsoft.Win32;
using System.Net;
namespace PriraTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Name of the value under the Run key; the constructor and SetStartup both use it, so
        /// renaming it leaves any entry written under the old name in the registry.
        /// </summary>
        private const string AppName = "CYTARIO QuickConnect";

        public MainWindow()
        {
            InitializeComponent();
            GetSSID();
            NetworkChange.NetworkAddressChanged += new
             NetworkAddressChangedEventHandler(OnNetworkAddressChanged);
            RegistryKey rk = Registry.CurrentUser.OpenSubKey
                ("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

            object startNameValue = rk.GetValue(AppName);

            // The header reads "Don't run on startup" only when the stored path equals this
            // executable's current location; a value pointing elsewhere counts as unset, and the
            // next click overwrites it.
            if (startNameValue != null && startNameValue.ToString().Equals(Assembly.GetEntryAssembly().Location))
            {
                btnAddStartup.Header = "Don't run on startup";
            }
            else
            {
                btnAddStartup.Header = "Run on startup";
            }

            ServicePointManager.ServerCertificateValidationCallback +=
                (sender, cert, chain, sslPolicyErrors) =>
                    sslPolicyErrors == SslPolicyErrors.None ||
                    (sender as HttpWebRequest)?.RequestUri.Host == "1.1.1.2";

            AttemptConnection();
        }

        void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            AttemptConnection();
        }

        private async void AttemptConnection()
        {
            // ToLower makes the match case-insensitive; any other SSID, including the empty string
            // GetSSID returns when it finds no SSID, only sets the tooltip.
            if (GetSSID().ToLower().Equals("afitcis"))
            {
                bool connected = await ConnectNetworkAsync();
                // Invoke is needed because NetworkAddressChanged is raised off the UI thread, and
                // the tray icon must be updated on the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    tbNotifyIcon.ToolTipText = connected ? "Connected to AFITCIS" : "Unable to connect to AFITCIS";
                    ShowConnectedBalloon();
                });
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    tbNotifyIcon.ToolTipText = "Not Connected";
                });
            }
        }

        void OnConnectButtonClick(object sender, RoutedEventArgs e)
        {
            AttemptConnection();
        }
        public async Task<bool> ConnectNetworkAsync()
        {

            HttpClient client = new HttpClient();
            HttpContent content = new StringContent(
                    "buttonClicked=4&err_flag=0&err_msg=&info_flag=0&info_msg=&redirect_url=http%3A%2F%2Fwww.msftconnecttest.com%2Fredirect"
                    );
            HttpResponseMessage response = null;

            try
            {
                response = await client.PostAsync("https://1.1.1.2/login.html", content);
                await response.Content.ReadAsStringAsync();
                // Success is judged only from the status reason text, so a reason of "OK" passes;
                // the body read above is discarded.
                return response.ReasonPhrase.ToUpper().Contains("OK");
            }
            catch (Exception e)
            {
                // Any failure, such as an unreachable host, is written to the console and reported
                // as false rather than thrown into the async void caller.
                Console.WriteLine("Exception " + e.ToString());
                this.Dispatcher.Invoke(() =>
                {
                    tbNotifyIcon.ToolTipText = "Not Connected";
                });
                return false;
            }

        }



        public string GetSSID()
        {
            Process netsh = new Process();
            netsh.StartInfo = new ProcessStartInfo()
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            netsh.StartInfo.FileName = "netsh.exe";
            netsh.StartInfo.Arguments = "wlan show interfaces";
            netsh.StartInfo.UseShellExecute = false;
            netsh.StartInfo.RedirectStandardOutput = true;
            netsh.Start();

            string response = netsh.StandardOutput.ReadToEnd();
            string ssid = string.Empty;

            // Takes the text after the colon that follows the first "SSID" label and trims it;
            // with no label in the output the result stays empty.
            if (response.Contains("SSID"))
            {
                ssid = response.Substring(response.IndexOf("SSID"));
                ssid = ssid.Substring(ssid.IndexOf(":"));
                ssid = ssid.Substring(2, ssid.IndexOf("\n")).Trim();
            }
            return ssid;

        }

        private void NotifyIconAbout_Click(object sender, RoutedEventArgs e)
        {

        }

        private void NotifyIconExit_Click(object sender, RoutedEventArgs e)
        {
            // Collapsing first takes the icon out of the tray before the application shuts down.
            tbNotifyIcon.Visibility = Visibility.Collapsed;
            Application.Current.Shutdown();
        }

        private void NotifyIcon_DoubleClick(object sender, MouseButtonEventArgs e)
        {

        }
        private void ShowConnectedBalloon()
        {
            string title = "Network Availability Changed";
            string text = "Connected to AFITCIS";

            tbNotifyIcon.ShowNotification(title, text, NotificationIcon.Info);
        }

        private void SetStartup(object sender, RoutedEventArgs e)
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey
                ("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            // The header text is the only record of the current state, so it must match the
            // strings set in the constructor exactly.
            if (btnAddStartup.Header.Equals("Run on startup"))
            {
                rk.SetValue(AppName, Assembly.GetEntryAssembly().Location);
                btnAddStartup.Header = "Don't run on startup";
            }
            else
            {
                // Passing false stops DeleteValue from throwing when the value is already absent.
                rk.DeleteValue(AppName, false);
                btnAddStartup.Header = "Run on startup";
            }

        }

        private void RemoveStartup(object sender, RoutedEventArgs e)
        {
        }
    }
}
