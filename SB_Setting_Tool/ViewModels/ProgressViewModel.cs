/*
 * Turns the device model's raw per-pass progress into a bar value, a percentage with remaining
 * time, and install and completion texts. The constructor subscribes NotifyHandler to the model's
 * PropertyChanged, and every ElapsedMiliSecond change re-estimates the current DFU pass's write
 * time, adds verify time from the image sizes and smooths the result. With two chips pass 1 fills
 * 0 to 49% and pass 2 fills 50 to 99%; with one chip pass 1 fills 0 to 99%. The bar reaches 100
 * only when IsUpgrading turns false at ProgressValue 100.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;

namespace SB_Setting_Tool.ViewModels
{
    class ProgressViewModel : INotifyPropertyChanged
    {
        //PropertyChangedイベントの発火
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private Models.DeviceControlModel _deviceControlModel;
        public Models.DeviceControlModel deviceControlModel
        {
            get { return _deviceControlModel; }
            set
            {
                _deviceControlModel = value;
            }
        }

        private ushort _progressBarValue;
        public ushort progressBarValue
        {
            get
            {
                return _progressBarValue;
            }
            set
            {
                _progressBarValue = value;
                NotifyPropertyChanged("progressBarValue");
            }
        }

        private string _progressText;
        public string progressText
        {
            get
            {
                return _progressText;
            }
            set
            {
                _progressText = value;
                NotifyPropertyChanged("progressText");
            }
        }

        private Visibility _completeButtonVisibility;
        public Visibility completeButtonVisibility
        {
            get
            {
                return _completeButtonVisibility;
            }
            set
            {
                if (_completeButtonVisibility != value)
                {
                    _completeButtonVisibility = value;
                    NotifyPropertyChanged("completeButtonVisibility");
                }
            }
        }

        private Visibility _progressTextVisibility;
        public Visibility progressTextVisibility
        {
            get
            {
                return _progressTextVisibility;
            }
            set
            {
                if (_progressTextVisibility != value)
                {
                    _progressTextVisibility = value;
                    NotifyPropertyChanged("progressTextVisibility");
                }
            }
        }

        private string _installingText;
        public string installingText
        {
            get
            {
                return _installingText;
            }
            set
            {
                _installingText = value;
                NotifyPropertyChanged("installingText");
            }
        }

        public ICommand PushComplete { get; }

        private Views.ConfirmationWindowView confirmationWindowView;
        /// <summary>
        /// Extrapolated total write time of the current pass in ms, refreshed whenever
        /// ProgressValue moves; at the end of a two-chip pass 1 it is rescaled, which gives pass 2
        /// an estimate before it reports any progress.
        /// </summary>
        private long estimateWriteMiliSecond;
        private long writeMiliSecond;
        /// <summary>
        /// Verify times for images A and B in ms, set only at pass-1 0% as size times
        /// VerifyTimePerSizeRatio, e.g. Size_A 100000 gives 2669 ms; B stays 0 with one chip.
        /// </summary>
        private double VerifyMiliSecondA;
        private double VerifyMiliSecondB;
        /// <summary>
        /// Last nonzero ProgressValue used for the estimate; reset to 0 at every 100% so the next
        /// pass recomputes on its first new value.
        /// </summary>
        private ushort prePercent;
        /// <summary>
        /// Smallest remaining seconds shown so far; int.MaxValue - 1 means none yet, so the first
        /// estimate always gets through. The shown time can drop but not rise until a reset at 0%
        /// or on a retry.
        /// </summary>
        private int preRemain;

        private double VerifyTimePerSizeRatio = 26.69 / 1000.0;

        public ProgressViewModel(Models.DeviceControlModel deviceControlModel, Views.ConfirmationWindowView confirmationWindowView)
        {
            this.deviceControlModel = deviceControlModel;
            this.confirmationWindowView = confirmationWindowView;

            //deviceControlModel開始通知イベントの登録
            this.deviceControlModel.PropertyChanged += new PropertyChangedEventHandler(NotifyHandler);

            //初期設定
            progressBarValue = 0;
            completeButtonVisibility = Visibility.Hidden;
            progressTextVisibility = Visibility.Visible;
            // Substring(1) drops the first character of InstallVersion and "V" is put in its
            // place, so an empty InstallVersion throws here. A language other than Japanese or
            // English leaves both texts unset.
            switch(deviceControlModel.ToolLanguage)
            {
                case (int)Models.DeviceControlModel.Language.Japanese:
                    installingText = "V" + deviceControlModel.InstallVersion.Substring(1) + "をインストール中…";
                    progressText = "準備中です";
                    break;
                case (int)Models.DeviceControlModel.Language.English:
                    installingText = "V" + deviceControlModel.InstallVersion.Substring(1) + " is being installed.";
                    progressText = "Now preparing";
                    break;
                default:
                    break;
            }

            // Acts only while the model is in the Updating phase; presses in any other phase are
            // just logged.
            PushComplete = new RelayCommand(() =>
            {
                Logger.LoggerClass.LoggerPush("Update Complete Button Pressed", false, false);
                if (this.deviceControlModel.updatingPhase == Models.DeviceControlModel.UpdatingPhase.Updating) {
                    deviceControlModel.UpgradeComplete();
                    // Removing a newly built delegate works because delegates for the same method
                    // and target compare equal; detaching before Close keeps later model changes
                    // away from a closed window.
                    this.deviceControlModel.PropertyChanged -= new PropertyChangedEventHandler(NotifyHandler);
                    this.confirmationWindowView.Close();
                }
            });
        }

        /// <summary>
        /// Started without await from NotifyHandler, so the handler returns at once; the 2-second
        /// pause leaves the full bar visible before the text gives way to the complete button.
        /// Unlike the constructor, an unknown language gets the English text here.
        /// </summary>
        private async Task completeButtonEmergeAsync()
        {
            progressBarValue = 100;
            await Task.Delay(2000);
            progressTextVisibility = Visibility.Hidden;
            completeButtonVisibility = Visibility.Visible;
            switch (deviceControlModel.ToolLanguage)
            {
                case (int)Models.DeviceControlModel.Language.Japanese:
                    installingText = "V" + deviceControlModel.InstallVersion.Substring(1) + "へのアップデートが完了しました";
                    break;
                case (int)Models.DeviceControlModel.Language.English:
                    installingText = "V" + deviceControlModel.InstallVersion.Substring(1) + " has been installed.";
                    break;
                default:
                    installingText = "V" + deviceControlModel.InstallVersion.Substring(1) + " has been installed.";
                    break;
            }
        }

        //通信開始通知
        private void NotifyHandler(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "ElapsedMiliSecond":
                    switch(deviceControlModel.DfuNumber)
                    {
                        // Pass 1: the first image write, or the only one with a single chip.
                        case 1:
                            bool is2chip = deviceControlModel.GetIs2chip();
                            //0％の時の処理
                            if (deviceControlModel.ProgressValue == 0)
                            {
                                // 0% starts a fresh run: the remaining-time floor is reset and
                                // both verify times are computed from the current image sizes.
                                progressText = deviceControlModel.ProgressValue.ToString() + "%";
                                preRemain = int.MaxValue - 1;
                                VerifyMiliSecondA = deviceControlModel.Size_A * VerifyTimePerSizeRatio;
                                VerifyMiliSecondB = is2chip ? deviceControlModel.Size_B * VerifyTimePerSizeRatio : 0;
                                Logger.LoggerClass.LoggerPush("Updating Progress:" + deviceControlModel.ProgressValue.ToString(), false, false);
                            }
                            //100%の処理
                            else if (deviceControlModel.ProgressValue == 100)
                            {
                                // End of pass 1 with two chips: the pass-1 write time is scaled by
                                // DfuSizeAperBRatio to become the pass-2 estimate. For example,
                                // 60000 ms at 0.5 gives 30000 ms. The shown time, in seconds, is
                                // clamped to the floor.
                                if (is2chip)
                                {
                                    writeMiliSecond = estimateWriteMiliSecond;
                                    estimateWriteMiliSecond = (long)(estimateWriteMiliSecond * deviceControlModel.DfuSizeAperBRatio);
                                    int iResRemain = (int)Math.Round((estimateWriteMiliSecond + VerifyMiliSecondA) / 1000.0, MidpointRounding.AwayFromZero);
                                    if (iResRemain > preRemain)
                                    {
                                        iResRemain = preRemain;
                                    }
                                    progressText = "50%完了(残り" + (iResRemain / 60 <= 0 ? iResRemain.ToString() + "秒" : (iResRemain / 60).ToString() + "分" + (iResRemain % 60).ToString() + "秒") + ")";
                                }
                                else
                                {
                                    progressText = "100%";
                                }
                                prePercent = 0;
                                Logger.LoggerClass.LoggerPush("Updating Progress:" + deviceControlModel.ProgressValue.ToString(), false, false);
                            }
                            else
                            {
                                // The estimate is recomputed only when ProgressValue moves: 12000
                                // ms elapsed at 20% gives 60000 ms for the whole pass.
                                if (deviceControlModel.ProgressValue != prePercent && deviceControlModel.ProgressValue != 100)
                                {
                                    prePercent = deviceControlModel.ProgressValue;
                                    estimateWriteMiliSecond = (deviceControlModel.ElapsedMiliSecond * 100) / deviceControlModel.ProgressValue;
                                }
                                // Remaining time covers both writes (pass 2 scaled by
                                // DfuSizeAperBRatio) plus both verifies, minus elapsed. Example:
                                // estimate 60000, ratio 0.5, VerifyA 2669, VerifyB 1000, elapsed
                                // 12000 gives 81669 ms, rounded to 82 s; a negative result is held
                                // at 0.
                                int iRes = (int)Math.Round((estimateWriteMiliSecond * (1 + deviceControlModel.DfuSizeAperBRatio) + VerifyMiliSecondA + VerifyMiliSecondB - deviceControlModel.ElapsedMiliSecond) / 1000.0, MidpointRounding.AwayFromZero);
                                if (iRes < 0)
                                {
                                    iRes = 0;
                                }
                                // Bar share of this pass is elapsed over the estimate plus one
                                // verify time, scaled to 50 for two chips or 100 for one. With the
                                // numbers above and two chips, 50*12000/61000 is 9.8, shown as 10;
                                // the cap at 49 or 99 keeps the pass from looking finished early.
                                ushort usPer = (ushort)Math.Round((is2chip ? 50 : 100) * deviceControlModel.ElapsedMiliSecond / (estimateWriteMiliSecond + (is2chip ? VerifyMiliSecondB : VerifyMiliSecondA)));
                                if (is2chip)
                                {
                                    if (usPer >= 50)
                                    {
                                        usPer = 49;
                                    }
                                }
                                else
                                {
                                    if (usPer >= 100)
                                    {
                                        usPer = 99;
                                    }
                                }
                                int iResRemain;
                                // Keeping the lower of the new and previous value stops the
                                // countdown from jumping back up when the estimate grows.
                                if (iRes > preRemain)
                                {
                                    iResRemain = preRemain;
                                }
                                else
                                {
                                    iResRemain = preRemain = iRes;
                                }
                                // Under a minute only seconds are shown, otherwise minutes and
                                // seconds, so 82 becomes 1分22秒.
                                string sEstimate = "(残り" + (iResRemain / 60 <= 0 ? iResRemain.ToString() + "秒" : (iResRemain / 60).ToString() + "分" + (iResRemain % 60).ToString() + "秒") + ")";
                                progressBarValue = usPer;
                                progressText = usPer.ToString() + "%完了" + sEstimate;
                                Logger.LoggerClass.LoggerPush("Updating Progress:" + usPer.ToString() + "(" + deviceControlModel.ProgressValue.ToString() + ")", false, false);
                            }
                            break;
                        // Pass 2, the second chip: the bar continues from 50.
                        case 2:
                            //100%の処理
                            if (deviceControlModel.ProgressValue == 100)
                            {
                                progressText = deviceControlModel.ProgressValue.ToString() + "%";
                                prePercent = 0;
                                Logger.LoggerClass.LoggerPush("Updating Progress:" + deviceControlModel.ProgressValue.ToString(), false, false);
                            }
                            else
                            {
                                // At 0% the estimate seeded at the end of pass 1 is kept, which
                                // also avoids dividing by zero.
                                if (deviceControlModel.ProgressValue != 0 && deviceControlModel.ProgressValue != prePercent)
                                {
                                    prePercent = deviceControlModel.ProgressValue;
                                    estimateWriteMiliSecond = (deviceControlModel.ElapsedMiliSecond * 100) / deviceControlModel.ProgressValue;
                                }
                                // Remaining time now counts only this write and VerifyMiliSecondA.
                                // Because preRemain carries over from pass 1, the value shown
                                // cannot rise above the last pass-1 value.
                                int iRes = (int)Math.Round((estimateWriteMiliSecond + VerifyMiliSecondA - deviceControlModel.ElapsedMiliSecond) / 1000.0, MidpointRounding.AwayFromZero);
                                if (iRes < 0)
                                {
                                    iRes = 0;
                                }
                                // E.g. elapsed 10000, estimate 30000 and VerifyA 2669 give
                                // 50*10000/32669, which rounds to 15; adding 50 shows 65, and the
                                // result is capped at 99.
                                ushort usPer = (ushort)(Math.Round(50 * deviceControlModel.ElapsedMiliSecond / (estimateWriteMiliSecond + VerifyMiliSecondA)) + 50);
                                if (usPer >= 100)
                                {
                                    usPer = 99;
                                }
                                int iResRemain;
                                if (iRes > preRemain)
                                {
                                    iResRemain = preRemain;
                                }
                                else
                                {
                                    iResRemain = preRemain = iRes;
                                }
                                string sEstimate = "(残り" + (iResRemain / 60 <= 0 ? iResRemain.ToString() + "秒" : (iResRemain / 60).ToString() + "分" + (iResRemain % 60).ToString() + "秒") + ")";
                                progressBarValue = usPer;
                                progressText = usPer.ToString() + "%完了" + sEstimate;
                                Logger.LoggerClass.LoggerPush("Updating Progress:" + usPer.ToString() + "(" + deviceControlModel.ProgressValue.ToString() + ")", false, false);

                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case "IsUpgrading":
                    //アップデート完了
                    if(deviceControlModel.IsUpgrading == false && deviceControlModel.ProgressValue == 100)
                    {
                        // Runs only when the upgrade flag is cleared and the last reported
                        // progress is 100, so a stop before 100 does not bring up the complete
                        // button.
                        completeButtonEmergeAsync();
                    }
                    break;
                case "UpdateWritingError":
                    Views.ErrorWindowView.PresentErrorMessage(confirmationWindowView, Models.DeviceControlModel.UtilityErrorCode.UpdateWritingError, deviceControlModel.ToolLanguage, deviceControlModel.InstallVersion);
                    // Detached before IsUpgrading is cleared, so that change does not reach this
                    // handler after the window closes.
                    this.deviceControlModel.PropertyChanged -= new PropertyChangedEventHandler(NotifyHandler);
                    confirmationWindowView.Close();
                    deviceControlModel.IsUpgrading = false;
                    break;
                case "dfuRetryCount":
                    // A retry resets the remaining-time floor so the restarted transfer can show a
                    // longer time again; the retry text is written only in Japanese, and the 2
                    // shown is fixed in the text.
                    if (deviceControlModel.dfuRetryCount != 0)
                    {
                        if (deviceControlModel.ToolLanguage == (int)Models.DeviceControlModel.Language.Japanese)
                        {
                            this.progressText = "エラーが発生しました。リトライします。(" + deviceControlModel.dfuRetryCount + "/" + 2 + ")";
                        }
                        preRemain = int.MaxValue - 1;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
