/*
 * Looks up a company title by economic number, then makes an RSA key pair and a certificate
 * signing request for it with a bundled openssl.exe. The state and city lists come from an
 * embedded XML resource, loaded once at construction into stateCityMap, which the state selection
 * handler reads to fill the city box. Generating writes an OpenSSL request config into the
 * application's bin folder and runs two OpenSSL commands there. It then moves the three outputs to
 * a folder the user picks and deletes the config. Each outcome is reported through
 * CustomMessageBox.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Xml.Linq;
using Path = System.IO.Path;

namespace WpfApp1;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
/// 
public partial class MainWindow : Window
{
    /// <summary>
    /// Keys are state names from the resource; values are that state's city names in document
    /// order.
    /// </summary>
    private Dictionary<string, List<string>> stateCityMap = new Dictionary<string, List<string>>();
    public MainWindow()
    {
        InitializeComponent();
        EcoNumberText.Focus();
        LoadStatesFromResource();
    }

    private void LoadStatesFromResource()
    {
        var resourceStream = Application.GetResourceStream(new Uri("pack://application:,,,/Resource/xml/StateCities.xml"));
        if (resourceStream != null)
        {
            using (StreamReader reader = new StreamReader(resourceStream.Stream))
            {
                string xmlContent = reader.ReadToEnd();
                var doc = XDocument.Parse(xmlContent);
                foreach (var stateElement in doc.Descendants("state"))
                {
                    // A state element without a name attribute makes Attribute return null, so
                    // this line throws; a repeated name replaces the earlier city list.
                    string stateName = stateElement.Attribute("name").Value;
                    var cities = stateElement.Elements("City").Select(c => c.Value).ToList();
                    stateCityMap[stateName] = cities;
                }
            }
        }

        StateComboBox.ItemsSource = stateCityMap.Keys;
        StateComboBox.SelectedIndex = 0;
    }

    private void StateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (StateComboBox.SelectedItem != null)
        {
            string selectedState = StateComboBox.SelectedItem.ToString();
            // The key is always present because the combo's items are the map's own keys.
            CityComboBox.ItemsSource = stateCityMap[selectedState];
        }
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

    }
    private async void Button_Click(object sender, RoutedEventArgs e)
    {
        if (EcoNumberText.Text == "")
        {
            string[] btnNames = { "متوجه شدم" };
            CustomMessageBox.Show("لطفا شماره اقتصادی را وارد کنید", btnNames, "Info", 0);
            return;
        }

        WaitIndicator.Visibility = Visibility.Visible;
        // The one-second pause lets the wait indicator render before the lookup, which runs
        // synchronously on the UI thread; ConfigureAwait(true) keeps the rest of the handler on
        // that thread, where the controls may be touched.
        await Task.Delay(1000).ConfigureAwait(true);
        string title = "";
        int result = EconomicCodeInformationInqury.InquryEconomicCodeInformation(EcoNumberText.Text, out title);

        // The lookup returns 0 with the title, -1 when the reply has fewer than three
        // space-separated parts, and -2 on timeout, HTTP error or any other exception; both
        // failure cases clear the title boxes.
        switch (result)
        {
            case 0:
                PersianTitleBox.Text = title;
                EnglishTitleBox.Text = PersianToEnglish.ConvertToFinglish(title);
                break;
            case -1:
                PersianTitleBox.Text = "";
                EnglishTitleBox.Text = "";
                {
                    string[] btnNames = { "متوجه شدم" };
                    CustomMessageBox.Show("اطلاعات کد اقتصادی وارد شده یافت نشد!", btnNames, "Info", 0);
                }
                break;
            case -2:
                PersianTitleBox.Text = "";
                EnglishTitleBox.Text = "";
                {
                    string[] btnNames = { "متوجه شدم" };
                    CustomMessageBox.Show("خطا در ارتباط با سرویس دهنده. لطفا ارتباط سیستم با اینترنت را بررسی کنید و سپس مجدد اقدام کنید", btnNames, "Error", 0);
                }
                break;
            default:
                break;
        }
        WaitIndicator.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Rejects typed text with any non-digit; .NET's \d also matches non-ASCII decimal digits such
    /// as Eastern Arabic ones, so those pass here and in the change handler.
    /// </summary>
    private void DigitTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Allow only digits (0-9)
        e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.Text, "^\\d+$");
    }

    /// <summary>
    /// Pasted text does not raise PreviewTextInput, so non-digits are stripped here afterwards;
    /// assigning Text raises TextChanged again, but that pass finds only digits and stops.
    /// </summary>
    private void DigitTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            // Check if the text contains any non-digit characters and remove them
            if (!System.Text.RegularExpressions.Regex.IsMatch(textBox.Text, "^\\d*$"))
            {
                textBox.Text = System.Text.RegularExpressions.Regex.Replace(textBox.Text, "\\D", "");
                textBox.CaretIndex = textBox.Text.Length; // Move the caret to the end
            }
        }
    }

    private void GenerateKeysBtn_Click(object sender, RoutedEventArgs e)
    {
        var CsrType = "";
        var EcoNumber = "";
        var PersianTitle = "";
        var EnglishTitle = "";
        var State = "";
        var City = "";
        var DestPath = "";
        // Indexes 0 and 2 give the same organization value; any other index, including -1 for no
        // selection, leaves it empty, so the check below fails.
        switch (CsrTypecmb.SelectedIndex)
        {
            case 0:
                CsrType = "Non - Governmental";
                break;
            case 1:
                CsrType = "Governmental";
                break;
            case 2:
                CsrType = "Non - Governmental";
                break;
            default:
                break;
        }

        EcoNumber = EcoNumberText.Text;
        PersianTitle = PersianTitleBox.Text;
        EnglishTitle = EnglishTitleBox.Text;
        // Spaces are removed so the name enters the CN as one word: a converted title "Sample
        // Trading Co" becomes "SampleTradingCo", giving CN = SampleTradingCo [Stamp]. A title of
        // only spaces becomes empty and fails the required-field check.
        EnglishTitle = EnglishTitle.Replace(" ", "");
        State = StateComboBox.Text;
        City = CityComboBox.Text;
        if (CsrType == "" || EcoNumber == "" || PersianTitle == "" || EnglishTitle == "" || State == "" || City == "")
        {
            {
                string[] btnNames = { "متوجه شدم" };
                CustomMessageBox.Show("تکمیل کردن تمامی فیلدها اجباری می باشد", btnNames, "Error", 0);
            }
            return;
        }

        // Cancelling the folder dialog returns before anything is written.
        using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
        {
            folderBrowserDialog.Description = "محل ذخیره سازی فایل های خروجی را انتخاب کنید";
            System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                DestPath = folderBrowserDialog.SelectedPath;
            }
            else { return; }
        }

        
        string opensslConfig = $"[req]\n" +
                  $"prompt = no\n" +
                  $"distinguished_name = dn\n\n" +
                  $"[dn]\n" +
                  $"CN = {EnglishTitle} [Stamp]\n" +
                  $"serialNumber = {EcoNumber}\n" +
                  $"O = {CsrType}\n" +
                  $"1.OU = {PersianTitle}\n" +
                  $"C = IR\n" +
                  $"ST= {State}\n" +
                  $"L= {City}";

        try
        {
            // The config must exist in bin before GenerateKeys, whose first command reads it from
            // there; an exception while writing it is shown with its message.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "fa.cnf"), opensslConfig);
            if (GenerateKeys(DestPath))
            {
                {
                    string[] btnNames = { "متوجه شدم" };
                    CustomMessageBox.Show($"عملیات با موفقیت انجام شد. فایل ها در مسیر [{DestPath}] ذخیره شدند.", btnNames, "Info", 0);
                }
            }
            else
            {
                {
                    string[] btnNames = { "متوجه شدم" };
                    CustomMessageBox.Show($"عملیات با شکست مواجه شد", btnNames, "Error", 0);
                }
            }
        }
        catch (Exception ex)
        {
            {
                string[] btnNames = { "متوجه شدم" };
                CustomMessageBox.Show($"عملیات با شکست مواجه شد {ex.Message}", btnNames, "Error", 0);
            }
        }
    }

    private bool GenerateKeys(string destPath)
    {
        // openssl.exe and every intermediate file live in the bin folder under the application's
        // base directory.
        string opensslPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "openssl.exe");
        string binPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
        // Backslashes become forward slashes before the path is quoted into the OpenSSL arguments.
        binPath = binPath.Replace("\\", "/");

        // Creates an unencrypted (-nodes) 2048-bit RSA private key and a CSR signed with it,
        // reading the subject fields as UTF-8 from fa.cnf.
        string opensslArguments = $"req -new -utf8 -nameopt multiline,utf8 -config \"{binPath}/fa.cnf\" -newkey rsa:2048 -nodes -keyout \"{binPath}/privatekey.pem\" -out \"{binPath}/CsrFile.csr\"";
        if (!RunCommand(opensslPath, opensslArguments))
        {
            return false;
        }

        // Derives the public key from the private key just written, so it must follow the first
        // command.
        opensslArguments = $"rsa -in \"{binPath}/privatekey.pem\" -pubout -out \"{binPath}/pubkey.pem\"";
        if (!RunCommand(opensslPath, opensslArguments))
        {
            return false;
        }

        string sourceDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");

        // Each failing step returns false at once and skips the steps after it.
        if (!MoveAndDeleteFiles(sourceDir, destPath, new[] { "privatekey.pem", "CsrFile.csr", "pubkey.pem" }))
        {
            return false;
        }

        // Clean up
        File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "fa.cnf"));

        return true;
    }

    /// <summary>
    /// Returns false when the process cannot start or OpenSSL exits with a non-zero code; its error
    /// text is not checked.
    /// </summary>
    private bool RunCommand(string exePath, string arguments)
    {
        var processStartInfo = new ProcessStartInfo
        {
            FileName = exePath,
            Arguments = arguments,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };


        try
        {
            using (var process = new Process { StartInfo = processStartInfo })
            {
                process.Start();

                // Both redirected streams are read to their end before waiting, so the exit code
                // is read only after OpenSSL has finished writing.
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();

                
                process.WaitForExit();

                // Only a zero exit code counts as success; a start failure such as a missing
                // executable lands in the catch.
                return process.ExitCode == 0;
            }
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    private bool MoveAndDeleteFiles(string sourceDir, string destDir, string[] files)
    {
        try
        {
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            foreach (var file in files)
            {
                string sourceFile = Path.Combine(sourceDir, file);
                string destFile = Path.Combine(destDir, file);

                // A missing source file is skipped without error, and a same-named file already at
                // the destination is deleted so the move replaces it.
                if (File.Exists(sourceFile))
                {
                    if (File.Exists(destFile))
                    {
                        File.Delete(destFile);
                    }
                    File.Move(sourceFile, destFile);
                }
            }
            // An exception part way through returns false, and the files moved up to then stay at
            // the destination.
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
}
