/*
 * Shows a modal error dialog whose title, button text, message and layout depend on a language
 * code and an error code. PresentErrorMessage is the usual entry: it builds the window, tries to
 * make the caller its owner, and blocks in ShowDialog until the OK button or another close ends
 * it. Opening and closing are each logged, and the close entry uses the numeric error code kept
 * from construction.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Logger;
using SB_Setting_Tool.Models;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// ErrorWindowView.xaml の相互作用ロジック
    /// </summary>
    public partial class ErrorWindowView : Window
    {
        DeviceControlModel deviceControlModel;
        /// <summary>
        /// Kept as an int so Window_Closed can log the numeric code after the constructor has
        /// finished.
        /// </summary>
        int err_code;

        /// <summary>
        /// displayLng uses the same codes as ToolLanguage: Japanese and English set the title, button and text.
        /// Any other value leaves the XAML defaults. An error code without a case also keeps the
        /// default text and size.
        /// </summary>
        public ErrorWindowView(DeviceControlModel.UtilityErrorCode errorCode, int displayLng, string version)
        {
            // Logged before InitializeComponent, so the entry is written even if loading the XAML
            // throws.
            LoggerClass.LoggerPush("Error Window Open:" + errorCode.ToString(), false, false);
            err_code = (int)errorCode;
            InitializeComponent();
            switch (displayLng)
            {
                case (int)DeviceControlModel.Language.Japanese:
                    this.Title = "エラー";
                    confirmButton.Content = "OK";
                    switch (errorCode)
                    {
                        case DeviceControlModel.UtilityErrorCode.UpdatePreparationError:
                            // Widths and margins move together: the 510 window, less the 400 text
                            // and its 92 left margin, leaves 18 on the right. The button's left
                            // margin of 202 follows half of any width change, so 490 wide gives
                            // 192 and 550 gives 222.
                            this.Width = 510;
                            errorText.Width = 400;
                            errorText.Margin = new Thickness(92, 13, 0, 0);
                            confirmButton.Margin = new Thickness(202, 0, 0, 13);
                            // The version must hold at least one character: Substring(1) drops its
                            // first character and V is prefixed, so v1.2 displays as V1.2, while a
                            // null or empty version throws here.
                            errorText.Text = "V" + version.Substring(1) + "のインストールを完了できませんでした。" +
                                "\nB+COMをパソコンから取り外し、B+COM Uを再起動後、再度" +
                                "\nB+COMを接続し機器情報が表示されるか確認して下さい。" +
                                "\n\nB+COM Uが認識しない場合は、弊社サポート窓口へお問合せ下さい。";
                            break;
                        // Same layout and message as the preparation error; only the code differs,
                        // and that still shows in the close log.
                        case DeviceControlModel.UtilityErrorCode.UpdateWritingError:
                            this.Width = 510;
                            errorText.Width = 400;
                            errorText.Margin = new Thickness(92, 13, 0, 0);
                            confirmButton.Margin = new Thickness(202, 0, 0, 13);
                            errorText.Text = "V" + version.Substring(1) + "のインストールを完了できませんでした。" +
                                "\nB+COMをパソコンから取り外し、B+COM Uを再起動後、再度" +
                                "\nB+COMを接続し機器情報が表示されるか確認して下さい。" +
                                "\n\nB+COM Uが認識しない場合は、弊社サポート窓口へお問合せ下さい。";
                            break;
                        case DeviceControlModel.UtilityErrorCode.FileWritingError:
                            // Narrower by 20 than the install errors, so the text shrinks by 20
                            // and the button's left margin by 10 to keep it in the same relative
                            // spot.
                            this.Width = 490;
                            errorText.Width = 380;
                            errorText.Margin = new Thickness(92, 13, 0, 0);
                            confirmButton.Margin = new Thickness(192, 0, 0, 13);
                            errorText.Text = "必要ファイルを書き込めませんでした。以下の可能性が考えられます。" +
                                "\n\n  ・パソコンの保存領域が不足している。" +
                                "\n  ・ウイルス対策ソフト等により必要ファイルのダウンロード、" +
                                "\n    ファイルの自動展開が拒否されている。";
                            break;
                        case DeviceControlModel.UtilityErrorCode.MultiConnectionError:
                            // Only the top margin changes: 21 instead of 13 sets the three-line
                            // message lower, while the XAML width, height and button position stay
                            // as they are.
                            errorText.Margin = new Thickness(92, 21, 0, 0);
                            errorText.Text = "複数のB+COMを検出しました。" +
                                "\nB+COM Uの接続台数はB+COM 1台までです。" +
                                "\n(アップデートを行うB+COM以外は取り外して下さい)";
                            break;
                        case DeviceControlModel.UtilityErrorCode.DfuDisconnectError:
                            // This is the only case that also sets Height, to 175, to fit a
                            // five-line message in the wider window.
                            this.Width = 550;
                            this.Height = 175;
                            errorText.Width = 440;
                            errorText.Margin = new Thickness(92, 13, 0, 0);
                            confirmButton.Margin = new Thickness(222, 0, 0, 13);
                            errorText.Text = "パソコンとの接続が切断されました。" +
                                "\nB+COMをパソコンから取り外し、B+COM Uを再起動後、再度キット付属の" +
                                "\nUSB Type-Cケーブルで接続し機器情報が表示されるか確認を行ってください。" +
                                "\n\nパソコンとB+COMをキット付属のUSB Type-Cケーブルで接続した状態でも" +
                                "\n切断が頻発する場合は、弊社サポート窓口へお問合せ下さい。";
                            break;
                    }
                    break;
                // Sets the English title; the per-code widths, margins and texts below match the
                // Japanese branch value for value.
                case (int)DeviceControlModel.Language.English:
                    this.Title = "Error";
                    confirmButton.Content = "OK";
                    switch (errorCode)
                    {
                        case DeviceControlModel.UtilityErrorCode.UpdatePreparationError:
                            this.Width = 510;
                            errorText.Width = 400;
                            errorText.Margin = new Thickness(92, 13, 0, 0);
                            confirmButton.Margin = new Thickness(202, 0, 0, 13);
                            errorText.Text = "V" + version.Substring(1) + "のインストールを完了できませんでした。" +
                                "\nB+COMをパソコンから取り外し、B+COM Uを再起動後、再度" +
                                "\nB+COMを接続し機器情報が表示されるか確認して下さい。" +
                                "\n\nB+COM Uが認識しない場合は、弊社サポート窓口へお問合せ下さい。";
                            break;
                        case DeviceControlModel.UtilityErrorCode.UpdateWritingError:
                            this.Width = 510;
                            errorText.Width = 400;
                            errorText.Margin = new Thickness(92, 13, 0, 0);
                            confirmButton.Margin = new Thickness(202, 0, 0, 13);
                            errorText.Text = "V" + version.Substring(1) + "のインストールを完了できませんでした。" +
                                "\nB+COMをパソコンから取り外し、B+COM Uを再起動後、再度" +
                                "\nB+COMを接続し機器情報が表示されるか確認して下さい。" +
                                "\n\nB+COM Uが認識しない場合は、弊社サポート窓口へお問合せ下さい。";
                            break;
                        case DeviceControlModel.UtilityErrorCode.FileWritingError:
                            this.Width = 490;
                            errorText.Width = 380;
                            errorText.Margin = new Thickness(92, 13, 0, 0);
                            confirmButton.Margin = new Thickness(192, 0, 0, 13);
                            errorText.Text = "必要ファイルを書き込めませんでした。以下の可能性が考えられます。" +
                                "\n\n  ・パソコンの保存領域が不足している。" +
                                "\n  ・ウイルス対策ソフト等により必要ファイルのダウンロード、" +
                                "\n    ファイルの自動展開が拒否されている。";
                            break;
                        case DeviceControlModel.UtilityErrorCode.MultiConnectionError:
                            errorText.Margin = new Thickness(92, 21, 0, 0);
                            errorText.Text = "複数のB+COMを検出しました。" +
                                "\nB+COM Uの接続台数はB+COM 1台までです。" +
                                "\n(アップデートを行うB+COM以外は取り外して下さい)";
                            break;
                        case DeviceControlModel.UtilityErrorCode.DfuDisconnectError:
                            this.Width = 550;
                            this.Height = 175;
                            errorText.Width = 440;
                            errorText.Margin = new Thickness(92, 13, 0, 0);
                            confirmButton.Margin = new Thickness(222, 0, 0, 13);
                            errorText.Text = "パソコンとの接続が切断されました。" +
                                "\nB+COMをパソコンから取り外し、B+COM Uを再起動後、再度キット付属の" +
                                "\nUSB Type-Cケーブルで接続し機器情報が表示されるか確認を行ってください。" +
                                "\n\nパソコンとB+COMをキット付属のUSB Type-Cケーブルで接続した状態でも" +
                                "\n切断が頻発する場合は、弊社サポート窓口へお問合せ下さい。";
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns only after the dialog has closed. lng and version go straight to the
        /// constructor, so the same rules on version apply.
        /// </summary>
        public static void PresentErrorMessage(Window window, DeviceControlModel.UtilityErrorCode code, int lng, string version)
        {
            var errorWindow = new ErrorWindowView(code, lng, version);
            try
            {
                // Setting Owner throws InvalidOperationException in some cases, such as an owner
                // that has never been shown; the catch lets the dialog still open, just without an
                // owner.
                errorWindow.Owner = window;
            }
            catch (InvalidOperationException) { }
            // ShowDialog blocks until confirmButton_Click or another close ends the dialog.
            errorWindow.ShowDialog();
            errorWindow.Close();
        }

        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises Window_Closed, which writes the close log entry.
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the dialog be dragged from any point that raises this event while the left
            // button is held.
            DragMove();
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Uses the numeric code saved in the constructor, whereas the open entry logs the enum
            // name.
            LoggerClass.LoggerPush("Error Window Closed:" + err_code.ToString(), false, false);
        }

    }
}
