/*
 * Opens a draggable help window for one device setting, chosen by an integer id from 0 to 14. The
 * constructor logs the id and builds the XAML controls. It then fills in the title, heading,
 * default-value note, explanation and warnings for that id, and sizes the window and its content
 * panel to fit. After that it binds a view model built from the device model and the window. The
 * id is kept in a field so the Closed handler can log which help window was dismissed.
 */
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// CommentWindowView.xaml の相互作用ロジック
    /// </summary>
    public partial class CommentWindowView : Window
    {
        /// <summary>
        /// Starts at -1 and is overwritten with the constructor's id, so the close log reports
        /// whatever id was passed in, including values outside 0 to 14.
        /// </summary>
        int Id = -1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommentWindowView(DeviceControlModel value, int id)
        {
            Logger.LoggerClass.LoggerPush("Comment Window Open:" + id.ToString(), false, false);
            InitializeComponent();
            Id = id;
            // Each case sets Height for the whole window and a smaller Height for ContentStack.
            // For example, id 1 gives 325 and 285, leaving 40 for the rest of the window, while id
            // 2 gives 200 and 110. Line breaks inside the explanations are written into the
            // strings as \r\n.
            switch (id)
            {
                // Id 0 covers the name other devices see when they search over Bluetooth. It has a
                // 12-character limit and a note that re-pairing is needed before the new name
                // appears.
                case 0:
                    this.Height = 200;
                    ContentStack.Height = 160;
                    Title = "デバイス表示名の変更";
                    LabelTextBlock.Text = "デバイス表示名の変更";
                    DefaultValueTextBlock.Text = "(上限:半角英数12文字)";
                    CommentTextBlock.Text = "スマートフォンやナビなどのデバイスでBluetooth機器を検索した際にデバイス画面上で表示されるB+COMの名称を変更することが出来ます。これによりペアリング時に自分のB+COMを見つけやすくなります。\r\n変更後も『初期設定に戻す』ボタンで初期状態に復旧が可能です。";
                    AlertTextBlock.Text = "●再ペアリングを行わないと表示名の変更が反映されません。";
                    SpecificAlertTextBlock.Text = "";
                    break;

                // Id 1 gets the tallest layout because it is the only case that fills
                // SpecificAlertTextBlock. That block holds lists of devices for which the A2DP
                // control is recommended on or off.
                case 1:
                    this.Height = 325;
                    ContentStack.Height = 285;
                    Title = "A2DPによる制御";
                    LabelTextBlock.Text = "A2DPによる制御";
                    DefaultValueTextBlock.Text = "(初期値:OFF)";
                    CommentTextBlock.Text = "A2DP信号による音の再生/停止操作のON/OFFを設定します。";
                    AlertTextBlock.Text = "●下記デバイスに該当しない場合はOFFで運用することをおすすめします。\r\n";
                    SpecificAlertTextBlock.Text = "<制御ONを推奨するデバイス>\r\n・B+COMデュアルオーディオトランスミッター\r\n・ユピテル MCN/BNVシリーズ\r\n・ユピテル Z320B\r\n・XRIDEシリーズ全般\r\n・市販のBluetoothオーディオトランスミッター\r\n\r\n<制御OFFを推奨するデバイス>\r\n・Bluetooth通信システムが組み込まれている車両\r\n";
                    break;

                // Id 2 warns that changing this setting erases the stored universal intercom
                // registration, so the user has to pair again.
                case 2:
                    this.Height = 200;
                    ContentStack.Height = 110;
                    Title = "ユニバーサルインターコール";
                    LabelTextBlock.Text = "ユニバーサルインターコール";
                    DefaultValueTextBlock.Text = "(初期値:OFF)";
                    CommentTextBlock.Text = "接続相手のインカムがユニバーサル接続機能を持たない場合に使用します。\r\n本設定を変更後は『ユニバーサルインターコール / レシーブ』の登録情報が消去\r\nされます。再度ペアリングを行ってください。";
                    AlertTextBlock.Text = "●SB5Xのユニバーサル機能で接続を行う場合は、『OFF』にしてください。\r\n●『ON』の場合、一部のインカムとはレシーブ機能での接続ができなくなります。";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 3:
                    this.Height = 130;
                    ContentStack.Height = 80;
                    Title = "ガイダンス音量の変更";
                    LabelTextBlock.Text = "ガイダンス音量の変更";
                    DefaultValueTextBlock.Text = "(初期値:max)";
                    CommentTextBlock.Text = "本体の動作状態をお知らせするビープ音、音声ガイダンスの音量を3段階で変更\r\nすることが出来ます。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 4:
                    this.Height = 130;
                    ContentStack.Height = 80;
                    Title = "マイク音量の変更";
                    LabelTextBlock.Text = "マイク音量の変更";
                    DefaultValueTextBlock.Text = "(初期値:12)";
                    CommentTextBlock.Text = "仮置き:有効値0～15";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 5:
                    this.Height = 220;
                    ContentStack.Height = 150;
                    Title = "オーディオシェア タンデムモード";
                    LabelTextBlock.Text = "オーディオシェア タンデムモード";
                    DefaultValueTextBlock.Text = "(初期値：ON)";
                    CommentTextBlock.Text = "タンデムモードが ON の場合、BMW Motorrad Navigator VI の音楽\r\nプレーヤーの操作が機能しません。タンデムモード機能を OFF にすることで操作が\r\n可能になります。";
                    AlertTextBlock.Text = "● 設定変更後は Navigator VI 側の Bluetooth 機能を「無効→有効」と\r\n\u3000\u3000変更するか、ナビ自体の再起動を行うことで設定が反映されます。\r\n● 本設定で OFF を選択した場合でもグループモード機能はご利用頂けます。";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 6:
                    this.Height = 135;
                    ContentStack.Height = 80;
                    Title = "サイドトーン音量の変更";
                    LabelTextBlock.Text = "サイドトーン音量の変更";
                    DefaultValueTextBlock.Text = "(初期値：min)";
                    CommentTextBlock.Text = "インカム通話、電話通話時に自分の声を自分のスピーカーから出力させます。\r\n高速走行時など周囲の騒音で自身の声が聞こえにくくなる環境において通話を\r\n助けます。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                // Id 7 notes that with this setting off, the stored volumes return to 7 of 15
                // every time the unit starts.
                case 7:
                    this.Height = 130;
                    ContentStack.Height = 80;
                    Title = "音量記憶設定";
                    LabelTextBlock.Text = "音量記憶設定";
                    DefaultValueTextBlock.Text = "(初期値：ON)";
                    CommentTextBlock.Text = "本設定がOFFの場合、B+COM起動毎にインカム、音楽、ナビ、レーダー等の\r\n設定音量がリセットされ、初期値(7/15)に戻ります。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 8:
                    this.Height = 130;
                    ContentStack.Height = 80;
                    Title = "リダイヤル";
                    LabelTextBlock.Text = "リダイヤル";
                    DefaultValueTextBlock.Text = "(初期値：ON)";
                    CommentTextBlock.Text = "本設定をOFFにすることでデバイスボタン3秒長押しによるリダイヤル発信機能を\r\n無効にすることが出来ます。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                // Ids 9 and 14 both change microphone gain: id 9 during group calls and id 14 for
                // phone connections over HFP.
                case 9:
                    this.Height = 135;
                    ContentStack.Height = 80;
                    Title = "B+LINKマイクゲイン";
                    LabelTextBlock.Text = "B+LINKマイクゲイン";
                    DefaultValueTextBlock.Text = "(初期値：max)";
                    CommentTextBlock.Text = "B+LINKグループ通話中のマイクゲインを変更することが出来ます。 \r\n音声が割れてしまう場合や、通話メンバー間で通話音量に差が出てしまう場合に\r\n設定を変更してご利用ください。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 10:
                    this.Height = 130;
                    ContentStack.Height = 80;
                    Title = "サウンドEQ";
                    LabelTextBlock.Text = "サウンドEQ";
                    DefaultValueTextBlock.Text = "(初期値：オフ)";
                    CommentTextBlock.Text = "好みに応じて音楽のイコライザー設定を変更することが出来ます。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                // Id 11 notes that with dual streaming on, the volume set for device 1 applies to
                // both streams.
                case 11:
                    this.Height = 135;
                    ContentStack.Height = 80;
                    Title = "A2DP デュアルストリーミング";
                    LabelTextBlock.Text = "A2DP デュアルストリーミング";
                    DefaultValueTextBlock.Text = "(初期値：OFF)";
                    CommentTextBlock.Text = "本設定を ON にすることでデバイス 1 とデバイス 2 に接続された A2DP デバイス\r\nの音声を同時に出力することが出来ます。音量はデバイス 1 の設定が使用\r\nされます。音量バランスの変更は各デバイスにて行ってください。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 12:
                    this.Height = 130;
                    ContentStack.Height = 80;
                    Title = "B+LINK サーチ音";
                    LabelTextBlock.Text = "B+LINK サーチ音";
                    DefaultValueTextBlock.Text = "(初期値：ON)";
                    CommentTextBlock.Text = "B+LINK 通話中の自動検索実行時に出力されるサーチ音を消音することが\r\n出来ます。ボタン操作で実行した場合のサーチ音は消音されません。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 13:
                    this.Height = 130;
                    ContentStack.Height = 80;
                    Title = "マイクオフガイダンス";
                    LabelTextBlock.Text = "マイクオフガイダンス";
                    DefaultValueTextBlock.Text = "(初期値：ON)";
                    CommentTextBlock.Text = "マイクオフ機能が ON 状態の際に出力されるガイダンスを消音することが出来ます。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                case 14:
                    this.Height = 130;
                    ContentStack.Height = 80;
                    Title = "デバイスマイクゲイン";
                    LabelTextBlock.Text = "デバイスマイクゲイン";
                    DefaultValueTextBlock.Text = "(初期値：max/レベル5)";
                    CommentTextBlock.Text = "携帯電話等HFP接続時のマイクゲインを変更することが出来ます。 \r\n音声が割れてしまう場合などに設定を変更してご利用ください。";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;

                // Any other id clears only the five text blocks. Title, Height and
                // ContentStack.Height keep their XAML values.
                default:
                    LabelTextBlock.Text = "";
                    DefaultValueTextBlock.Text = "";
                    CommentTextBlock.Text = "";
                    AlertTextBlock.Text = "";
                    SpecificAlertTextBlock.Text = "";
                    break;
            }

            // The DataContext is assigned last, after every text block and size for the chosen id
            // is in place.
            DataContext = new CommentWindowViewModel(value, this);
        }

        // マウスで移動(どこでも)
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, which this MouseLeftButtonDown
            // handler guarantees. It lets the window be dragged from any point that a child
            // control does not handle first.
            DragMove();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Uses the stored Id field, since the constructor's argument is not available in this
            // handler.
            Logger.LoggerClass.LoggerPush("Comment ID." + Id.ToString() + " Window Closed", false, false);
        }
    }
}
