/*
 * Backs an information window whose Close command closes it, and which also closes on any
 * ConnectedModel change of the shared DeviceControlModel. The handler on the model is removed
 * through the window's Closed event, so it is detached however the window ends.
 */
using System.ComponentModel;
using System.Windows.Input;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;

namespace SB_Setting_Tool.ViewModels
{
    class CommentWindowViewModel : INotifyPropertyChanged
    {
        //プロパティチェンジイベントハンドラ
        public event PropertyChangedEventHandler PropertyChanged;

        //バリュープロパティ変更通知用
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        //バインドプロパティ
        private DeviceControlModel _deviceControlModel;
        public DeviceControlModel deviceControlModel
        {
            get { return _deviceControlModel; }
            set { _deviceControlModel = value; }
        }

        //コマンドプロパティ
        public ICommand PushClose { get; }

        private CommentWindowView commentWindowView;

        //コンストラクタ
        public CommentWindowViewModel(DeviceControlModel value, CommentWindowView commentWindowView)
        {
            this.deviceControlModel = value;
            this.commentWindowView = commentWindowView;

            // This subscription is undone by the Closed handler on the next line.
            deviceControlModel.PropertyChanged += NotifyHandler;
            // Closing by the Close button or the title bar detaches the handler too.
            commentWindowView.Closed += (sender, e) => deviceControlModel.PropertyChanged -= NotifyHandler;

            //Closeボタンが押されたら情報ウィンドウを閉じる
            PushClose = new RelayCommand(() =>
            {
                // ログ出力
                Logger.LoggerClass.LoggerPush("Hint Window Close Button Pressed", false, false);
                // Close raises Closed, which detaches NotifyHandler from the model.
                commentWindowView.Close();
            });          
        }

        //バリューチェンジHandler
        void NotifyHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ConnectedModel":
                    // Any change of the connected model closes the window, not only a disconnect.
                    // Removing the handler here and again in Closed is harmless, because -= on a
                    // delegate that is no longer attached does nothing.
                    deviceControlModel.PropertyChanged -= NotifyHandler;
                    commentWindowView.Close();
                    break;
            }
        }
    }
}
