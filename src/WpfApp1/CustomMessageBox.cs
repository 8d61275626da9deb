/*
 * Shows a modal message with an icon picked by message type and one button per supplied text,
 * storing the clicked button's index in Result. The constructor does all the work: it sets and
 * fits the text, makes Escape close with -1, and adds the buttons. Show wraps construction and
 * ShowDialog, so it blocks until the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace WpfApp1
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// -1 means no button was used, as after Escape; a click overwrites it with that button's
        /// zero-based index.
        /// </summary>
        public int Result { get; private set; } = -1;

        public CustomMessageBox(string message, string[] buttonTexts, string messageType , int focusedButtonIndex)
        {
            InitializeComponent();
            MessageText.Text = message;

            MeasureMessageSize();

            this.PreviewKeyDown += (s, e) => {
                if (e.Key == Key.Escape)
                {
                    Result = -1;
                    this.Close();
                }

            };
            // Any other type, null included, gets the info icon.
            string iconPath = messageType switch
            {
                "Info" => "pack://application:,,,/Resource/Icon/info.png",
                "Warning" => "pack://application:,,,/Resource/Icon/warning.png",
                "Error" => "pack://application:,,,/Resource/Icon/error.png",
                _ => "pack://application:,,,/Resource/Icon/info.png"
            };
            IconImage.Source = new BitmapImage(new Uri(iconPath));

            for (int i = 0; i < buttonTexts.Length; i++)
            {
                var button = new Button
                {
                    Content = buttonTexts[i],
                    Width = 80,
                    Height = 30,
                    Margin = new Thickness(5),
                    Tag = i,
                    FontWeight = FontWeights.Thin
                };
                button.Click += (s, e) =>
                {
                    // Tag holds the loop index, so the first button yields 0 and the second 1.
                    Result = (int)((Button)s).Tag;
                    this.Close();
                };
                ButtonPanel.Children.Add(button);
                // An index outside the range of buttons leaves none of them focused.
                if (i == focusedButtonIndex)
                { button.Focus(); }
            }
        }

        private void MeasureMessageSize()
        {
            // Unbounded space gives the text's natural size. Example: a 500 by 40 text in a 400 by
            // 200 window is wider than 330, so the window becomes 570 by 190.
            MessageText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var desiredSize = MessageText.DesiredSize;
            if (desiredSize.Width > this.Width - 70 || desiredSize.Height > this.Height - 60)
            {
                this.Width = desiredSize.Width + 70;
                this.Height = desiredSize.Height + 150;
            }
        }

        public static void Show(string message, string[] buttonTexts, string messageType, int focusedButtonIndex)
        {
            var messageBox = new CustomMessageBox(message, buttonTexts, messageType, focusedButtonIndex);
            messageBox.ShowDialog();
        }


        private void OnButtonsClick(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
