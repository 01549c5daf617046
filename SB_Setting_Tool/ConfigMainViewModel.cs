/*
 * Binds a WPF configuration screen to a DeviceControlModel. Each editable setting has a backing
 * field whose setter runs only when the value really changes: it writes the value into the model,
 * asks the model again whether the write and reset buttons may be used, and raises PropertyChanged
 * for the View. Changes flow back through M_To_VM_Config_Main_Handler, which the model's
 * PropertyChanged event drives and which copies model values into the same properties, so the
 * equality check in each setter ends the round trip. CheckVersionChange and the tooltip builders
 * recompute per-feature enablement, the equalizer list, scrollbar and panel visibility whenever
 * the connected model or its version changes. The constructor must assign the model first, because
 * every setter and check reads or writes it.
 */
using Logger;
using SB_Setting_Tool.Models;
using static SB_Setting_Tool.Models.EQ;
using SB_Setting_Tool.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SB_Setting_Tool
{
    /// <summary>
    /// View model of the main configuration panel. It holds one DeviceControlModel for its lifetime
    /// and mirrors that model's settings, enablement flags, tooltips and visibilities as bindable
    /// properties.
    /// </summary>
    class ConfigMainViewModel : INotifyPropertyChanged //INotifyPropertyChangedはView側へのデータ変更通知
    {
        #region property(VM->View)
        /// <summary>
        /// Modelインスタンス
        /// </summary>
        private DeviceControlModel _deviceControlModel;
        /// <summary>
        /// Set by the constructor before any other property, because every setting setter
        /// dereferences it; assigning a setting earlier would throw. Its setter raises no change
        /// notification.
        /// </summary>
        public DeviceControlModel deviceControlModel
        {
            get { return _deviceControlModel; }
            set { this._deviceControlModel = value; }
        }
        /// <summary>
        /// Viewのブロードキャスト有効比率の数値と同期
        /// </summary>
        private bool _goldwingModeSetting;
        /// <summary>
        /// Same pattern as the settings below: compare, store, push into the model, refresh both
        /// button flags, then notify the View of this property.
        /// </summary>
        public bool goldwingModeSetting
        {
            get { return _goldwingModeSetting; }
            set
            {
                // The equality check stops echo loops. When the model reports a change, the
                // handler assigns the model's value here and this setter writes it back. If the
                // model raises the event again, the second assignment finds an equal field and
                // does nothing.
                if (this._goldwingModeSetting != value)
                {
                    this._goldwingModeSetting = value;
                    // The model is updated before the two flag queries below, so
                    // IsSetConfigEnabled and IsResetConfigEnabled already see the new value.
                    this.deviceControlModel.GoldwingModeSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("goldwingModeSetting");
                }
            }
        }
        /// <summary>
        /// Viewのユニバーサルアダプター拘束モードの数値と同期
        /// </summary>
        private bool _universalAgRestlictionSetting;
        /// <summary>
        /// Write-through like goldwingModeSetting; the handler's case string
        /// "UniversalAgRestlictionSetting" must match the model's property name exactly, spelling
        /// included.
        /// </summary>
        public bool universalAgRestlictionSetting
        {
            get { return _universalAgRestlictionSetting; }
            set
            {
                if (this._universalAgRestlictionSetting != value)
                {
                    this._universalAgRestlictionSetting = value;
                    this.deviceControlModel.UniversalAgRestlictionSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("universalAgRestlictionSetting");
                }
            }
        }
        /// <summary>
        /// Viewのビープ音の数値と同期
        /// </summary>
        private ushort _stageBeepSetting;
        /// <summary>
        /// Stage value is passed to the model unchanged; DeleteSetting forces it to 0 when the
        /// device is no longer usable.
        /// </summary>
        public ushort stageBeepSetting
        {
            get { return _stageBeepSetting; }
            set
            {
                if (this._stageBeepSetting != value)
                {
                    this._stageBeepSetting = value;
                    this.deviceControlModel.VolBeepStageSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("stageBeepSetting");
                }
            }
        }
        /// <summary>
        /// Viewのサイドトーンの数値と同期
        /// </summary>
        private ushort _stageSideToneSetting;
        /// <summary>
        /// Side-tone stage, kept in step with the model's VolSideToneStageSetting by both the
        /// constructor and the handler.
        /// </summary>
        public ushort stageSideToneSetting
        {
            get { return _stageSideToneSetting; }
            set
            {
                if (this._stageSideToneSetting != value)
                {
                    this._stageSideToneSetting = value;
                    this.deviceControlModel.VolSideToneStageSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("stageSideToneSetting");
                }
            }
        }
        /// <summary>
        /// Viewのタンデムチャンネルモードの数値と同期
        /// </summary>
        private bool _tandemShareSetting;
        /// <summary>
        /// The constructor does not assign this flag, so it takes the model's value only when the
        /// handler receives TandemShareSetting.
        /// </summary>
        public bool tandemShareSetting
        {
            get { return _tandemShareSetting; }
            set
            {
                if (this._tandemShareSetting != value)
                {
                    this._tandemShareSetting = value;
                    this.deviceControlModel.TandemShareSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("tandemShareSetting");
                }
            }
        }
        /// <summary>
        /// Viewのボリュームメモリー機能の数値と同期
        /// </summary>
        private bool _volumeMemorySetting;
        /// <summary>
        /// Like tandemShareSetting, this is filled from the model only through the
        /// VolumeMemorySetting case of the handler.
        /// </summary>
        public bool volumeMemorySetting
        {
            get { return _volumeMemorySetting; }
            set
            {
                if (this._volumeMemorySetting != value)
                {
                    this._volumeMemorySetting = value;
                    this.deviceControlModel.VolumeMemorySetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("volumeMemorySetting");
                }
            }
        }
        /// <summary>
        /// Viewのリダイアル使用有無の数値と同期
        /// </summary>
        private bool _redialSetting;
        /// <summary>
        /// Redial flag, loaded in the constructor and refreshed by the RedialSetting case; its
        /// tooltip comes from SetRedialToolTip.
        /// </summary>
        public bool redialSetting
        {
            get { return _redialSetting; }
            set
            {
                if (this._redialSetting != value)
                {
                    this._redialSetting = value;
                    this.deviceControlModel.RedialSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("redialSetting");
                }
            }
        }
        /// <summary>
        /// Viewのデュアルストリーム機能有効化設定の数値と同期
        /// </summary>
        private bool _dualStreamSetting;
        /// <summary>
        /// Dual stream flag with the same write-through pattern; its availability text is built by
        /// SetDualStreamToolTip.
        /// </summary>
        public bool dualStreamSetting
        {
            get { return _dualStreamSetting; }
            set
            {
                if (this._dualStreamSetting != value)
                {
                    this._dualStreamSetting = value;
                    this.deviceControlModel.DualStreamSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("dualStreamSetting");
                }
            }
        }
        /// <summary>
        /// B+Link search flag, written through to the model's BLinkSearchSESetting like the
        /// settings above.
        /// </summary>
        private bool _bLinkSearchSESetting;
        public bool bLinkSearchSESetting
        {
            get { return _bLinkSearchSESetting; }
            set
            {
                if (this._bLinkSearchSESetting != value)
                {
                    this._bLinkSearchSESetting = value;
                    this.deviceControlModel.BLinkSearchSESetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("bLinkSearchSESetting");
                }
            }
        }
        /// <summary>
        /// Viewのマイクオフガイダンス機能有効化設定の数値と同期
        /// </summary>
        private bool _micOffGuidanceSetting;
        /// <summary>
        /// Mic-off guidance flag, loaded in the constructor and refreshed by the
        /// MicOffGuidanceSetting case.
        /// </summary>
        public bool micOffGuidanceSetting
        {
            get { return _micOffGuidanceSetting; }
            set
            {
                if (this._micOffGuidanceSetting != value)
                {
                    this._micOffGuidanceSetting = value;
                    this.deviceControlModel.MicOffGuidanceSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("micOffGuidanceSetting");
                }
            }
        }
        /// <summary>
        /// ICマイクゲインステージ設定の数値と同期
        /// </summary>
        private int _icMicGainStageSetting;
        /// <summary>
        /// View index for the IC mic gain, stored reversed relative to the model over the range 0
        /// to 2.
        /// </summary>
        public int icMicGainStageSetting
        {
            get { return _icMicGainStageSetting; }
            set
            {
                if (this._icMicGainStageSetting != value)
                {
                    this._icMicGainStageSetting = value;
                    // Reverses the scale: View index v is stored as 2 - v, so index 0 becomes
                    // model 2 and index 2 becomes model 0. SetVMIcMicGainStageSetting applies the
                    // same formula in the other direction, so model 1 goes to View 1 and back to
                    // model 1.
                    this.deviceControlModel.IcMicGainStageSetting = 2 - value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("icMicGainStageSetting");
                }
            }
        }

        /// <summary>
        /// イコライザーモードの数値と同期
        /// </summary>
        private int _equalizerModeIndexSetting;
        /// <summary>
        /// Selected position in equalizerModes, not the device value. A value of -1 means no
        /// selection; SetEqualizerModes uses it when the equalizer is unavailable or the list is
        /// empty.
        /// </summary>
        public int equalizerModeIndexSetting
        {
            get { return _equalizerModeIndexSetting; }
            set
            {
                if (this._equalizerModeIndexSetting != value)
                {
                    this._equalizerModeIndexSetting = value;
                    // Translates the index to a device value through the model's mode list. An
                    // index of -1, or one past the end, writes the model's default value instead,
                    // so clearing the selection also resets the device setting.
                    this.deviceControlModel.EqualizerModeSetting = EQIndexToValue(value);
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("equalizerModeIndexSetting");
                }
            }
        }
        /// <summary>
        /// ComboBoxに表示するイコライザーモードのリスト
        /// </summary>
        private ObservableCollection<string> _equalizerModes;
        /// <summary>
        /// Holds display names only; position i matches entry i of GetEqualizerModes, which is how
        /// indexes and values are translated. SetEqualizerModes replaces the whole collection, and
        /// this setter notifies the View of the new instance.
        /// </summary>
        public ObservableCollection<string> equalizerModes
        {
            get { return _equalizerModes; }
            set
            {
                if (this._equalizerModes != value)
                {
                    this._equalizerModes = value;
                    NotifyPropertyChanged("equalizerModes");
                }
            }
        }
        /// <summary>
        /// ハンドヘルドマイクゲインステージ設定の数値と同期
        /// </summary>
        private int _hfMicGainStageSetting;
        /// <summary>
        /// Hand-held mic gain index, reversed against the model over the range 0 to 4.
        /// </summary>
        public int hfMicGainStageSetting
        {
            get { return _hfMicGainStageSetting; }
            set
            {
                if (this._hfMicGainStageSetting != value)
                {
                    this._hfMicGainStageSetting = value;
                    // View index v is stored as 4 - v, so index 1 becomes model 3;
                    // SetVMHfMicGainStageSetting reverses this.
                    this.deviceControlModel.HfMicGainStageSetting = 4 - value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("hfMicGainStageSetting");
                }
            }
        }
        /// <summary>
        /// 設定されていない場合に表示される名前
        /// </summary>
        private string _defaultDeviceName;
        /// <summary>
        /// Text shown in place of an empty device name. The handler fills it from
        /// GetDefaultDeviceName only while a model is connected and its DeviceName is empty, and
        /// sets it to an empty string otherwise.
        /// </summary>
        public string defaultDeviceName
        {
            get { return _defaultDeviceName; }
            set
            {
                if (this._defaultDeviceName != value)
                {
                    this._defaultDeviceName = value;
                    NotifyPropertyChanged("defaultDeviceName");
                }
            }
        }
        /// <summary>
        /// Viewのデバイス名と同期
        /// </summary>
        private string _deviceNameSetting;
        /// <summary>
        /// Device name edited in the View. ShowDefaultDeviceName reads its Length to decide on the
        /// hint, and DeleteSetting resets it to an empty string.
        /// </summary>
        public string deviceNameSetting
        {
            get { return _deviceNameSetting; }
            set
            {
                if (this._deviceNameSetting != value)
                {
                    this._deviceNameSetting = value;
                    this.deviceControlModel.DeviceNameSetting = value;
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    NotifyPropertyChanged("deviceNameSetting");
                }
            }
        }
        /// <summary>
        /// Enables the write button. It is set from the model's GetSetConfigEnabled after each
        /// setting change, each version check and several model events, and forced to false by
        /// DeleteSetting.
        /// </summary>
        private bool _setConfigEnability;
        public bool setConfigEnability
        {
            get { return _setConfigEnability; }
            set
            {
                if (this._setConfigEnability != value)
                {
                    this._setConfigEnability = value;
                    NotifyPropertyChanged("setConfigEnability");
                }
            }
        }
        /// <summary>
        /// Reset-button counterpart of setConfigEnability, taken from GetResetConfigEnabled at the
        /// same points.
        /// </summary>
        private bool _resetConfigEnability;
        public bool resetConfigEnability
        {
            get { return _resetConfigEnability; }
            set
            {
                if (this._resetConfigEnability != value)
                {
                    this._resetConfigEnability = value;
                    NotifyPropertyChanged("resetConfigEnability");
                }
            }
        }
        /// <summary>
        /// This flag and the enablement flags after it are filled only by CheckVersionChange, each
        /// from the matching Is...Enabled query of the model, so the View can bind a control's
        /// enabled state to them.
        /// </summary>
        private bool _goldwingModeEnability;
        public bool goldwingModeEnability
        {
            get { return _goldwingModeEnability; }
            set
            {
                if (this._goldwingModeEnability != value)
                {
                    this._goldwingModeEnability = value;
                    NotifyPropertyChanged("goldwingModeEnability");
                }
            }
        }
        private bool _univAGEnability;
        public bool univAGEnability
        {
            get { return _univAGEnability; }
            set
            {
                if (this._univAGEnability != value)
                {
                    this._univAGEnability = value;
                    NotifyPropertyChanged("univAGEnability");
                }
            }
        }
        private bool _TandemShareEnability;
        public bool TandemShareEnability{
            get { return _TandemShareEnability; }
            set
            {
                if (this._TandemShareEnability != value)
                {
                    this._TandemShareEnability = value;
                    NotifyPropertyChanged("TandemShareEnability");
                }
            }
        }
        private bool _beepVolEnability;
        public bool beepVolEnability
        {
            get { return _beepVolEnability; }
            set
            {
                if (this._beepVolEnability != value)
                {
                    this._beepVolEnability = value;
                    NotifyPropertyChanged("beepVolEnability");
                }
            }
        }
        private bool _SideToneVolEnability;
        public bool SideToneVolEnability
        {
            get { return _SideToneVolEnability; }
            set
            {
                if (this._SideToneVolEnability != value)
                {
                    this._SideToneVolEnability = value;
                    NotifyPropertyChanged("SideToneVolEnability");
                }
            }
        }
        private bool _volumeMemoryEnability;
        public bool volumeMemoryEnability
        {
            get { return _volumeMemoryEnability; }
            set
            {
                if (this._volumeMemoryEnability != value)
                {
                    this._volumeMemoryEnability = value;
                    NotifyPropertyChanged("volumeMemoryEnability");
                }
            }
        }
        private bool _redialEnability;
        public bool redialEnability
        {
            get { return _redialEnability; }
            set
            {
                if (this._redialEnability != value)
                {
                    this._redialEnability = value;
                    NotifyPropertyChanged("redialEnability");
                }
            }
        }
        private bool _icMicGainStageEnability;
        public bool icMicGainStageEnability
        {
            get { return _icMicGainStageEnability; }
            set
            {
                if (this._icMicGainStageEnability != value)
                {
                    this._icMicGainStageEnability = value;
                    NotifyPropertyChanged("icMicGainStageEnability");
                }
            }
        }

        private bool _equalizerEnability;
        public bool equalizerEnability
        {
            get { return _equalizerEnability; }
            set
            {
                if (this._equalizerEnability != value)
                {
                    this._equalizerEnability = value;
                    NotifyPropertyChanged("equalizerEnability");
                }
            }
        }

        private bool _dualStreamEnability;
        public bool dualStreamEnability
        {
            get { return _dualStreamEnability; }
            set
            {
                if (this._dualStreamEnability != value)
                {
                    this._dualStreamEnability = value;
                    NotifyPropertyChanged("dualStreamEnability");
                }
            }
        }
        private bool _bLinkSearchSEEnability;
        public bool bLinkSearchSEEnability
        {
            get { return _bLinkSearchSEEnability; }
            set
            {
                if (this._bLinkSearchSEEnability != value)
                {
                    this._bLinkSearchSEEnability = value;
                    NotifyPropertyChanged("bLinkSearchSEEnability");
                }
            }
        }
        private bool _micOffGuidanceEnability;
        public bool micOffGuidanceEnability
        {
            get { return _micOffGuidanceEnability; }
            set
            {
                if (this._micOffGuidanceEnability != value)
                {
                    this._micOffGuidanceEnability = value;
                    NotifyPropertyChanged("micOffGuidanceEnability");
                }
            }
        }
        private bool _hfMicGainStageEnability;
        public bool hfMicGainStageEnability
        {
            get { return _hfMicGainStageEnability; }
            set
            {
                if (this._hfMicGainStageEnability != value)
                {
                    this._hfMicGainStageEnability = value;
                    NotifyPropertyChanged("hfMicGainStageEnability");
                }
            }
        }
        /// <summary>
        /// Auto only while a model is connected and needs no reinstallation, otherwise Hidden;
        /// DeleteSetting also sets Hidden.
        /// </summary>
        private ScrollBarVisibility _scrollBarVisibility;
        public ScrollBarVisibility scrollBarVisibility
        {
            get { return _scrollBarVisibility; }
            set
            {
                if (this._scrollBarVisibility != value)
                {
                    this._scrollBarVisibility = value;
                    NotifyPropertyChanged("scrollBarVisibility");
                }
            }
        }

        /// <summary>
        /// Set to Visible or Hidden by SetConfigVisibility; in WPF, Hidden keeps the panel's layout
        /// space, unlike Collapsed.
        /// </summary>
        private Visibility _ConfigVisibility;
        public Visibility ConfigVisibility
        {
            get { return _ConfigVisibility; }
            set
            {
                if (this._ConfigVisibility != value)
                {
                    this._ConfigVisibility = value;
                    NotifyPropertyChanged("ConfigVisibility");
                }
            }
        }
        /// <summary>
        /// Made visible by SetConfigVisibility, the DeviceName handler case and
        /// ShowDefaultDeviceName. HideDefaultDeviceName hides it.
        /// </summary>
        private Visibility _defaultDeviceNameVisibility;
        public Visibility defaultDeviceNameVisibility
        {
            get { return _defaultDeviceNameVisibility; }
            set
            {
                if (this._defaultDeviceNameVisibility != value)
                {
                    this._defaultDeviceNameVisibility = value;
                    NotifyPropertyChanged("defaultDeviceNameVisibility");
                }
            }
        }
        /// <summary>
        /// リダイアル機能を使用するときのヒント表示
        /// </summary>
        private string _redialToolTip;
        /// <summary>
        /// Unlike the settings, the tooltip setters notify on every assignment, even when the text
        /// is unchanged.
        /// </summary>
        public string redialToolTip
        {
            get { return _redialToolTip; }
            set
            {
                _redialToolTip = value;
                NotifyPropertyChanged("redialToolTip");
            }
        }
        /// <summary>
        /// ICマイクゲインステージを使用するときのヒント表示
        /// </summary>
        private string _icMicGainStageToolTip;
        public string icMicGainStageToolTip
        {
            get { return _icMicGainStageToolTip; }
            set
            {
                _icMicGainStageToolTip = value;
                NotifyPropertyChanged("icMicGainStageToolTip");
            }
        }
        /// <summary>
        /// イコライザーモードを使用するときのヒント表示
        /// </summary>
        private string _equalizerToolTip;
        public string equalizerToolTip
        {
            get { return _equalizerToolTip; }
            set
            {
                _equalizerToolTip = value;
                NotifyPropertyChanged("equalizerToolTip");
            }
        }
        /// <summary>
        /// デュアルストリーム機能を使用するときのヒント表示
        /// </summary>
        private string _dualStreamToolTip;
        public string dualStreamToolTip
        {
            get { return _dualStreamToolTip; }
            set
            {
                _dualStreamToolTip = value;
                NotifyPropertyChanged("dualStreamToolTip");
            }
        }
        /// <summary>
        /// B+LinkからSEへのサーチ機能を使用するときのヒント表示
        /// </summary>
        private string _bLinkSearchSEToolTip;
        public string bLinkSearchSEToolTip
        {
            get { return _bLinkSearchSEToolTip; }
            set
            {
                _bLinkSearchSEToolTip = value;
                NotifyPropertyChanged("bLinkSearchSEToolTip");
            }
        }
        /// <summary>
        /// マイクオフガイダンスを使用するときのヒント表示
        /// </summary>
        private string _micOffGuidanceToolTip;
        public string micOffGuidanceToolTip
        {
            get { return _micOffGuidanceToolTip; }
            set
            {
                _micOffGuidanceToolTip = value;
                NotifyPropertyChanged("micOffGuidanceToolTip");
            }
        }
        /// <summary>
        /// ハンドヘルドモードを使用するときのヒント表示
        /// </summary>
        private string _hfMicGainStageToolTip;
        public string hfMicGainStageToolTip
        {
            get { return _hfMicGainStageToolTip; }
            set
            {
                _hfMicGainStageToolTip = value;
                NotifyPropertyChanged("hfMicGainStageToolTip");
            }
        }
        //ハンドヘルドマイクゲイン表示設定
        private bool _hfMicGainInvisibility;
        /// <summary>
        /// True hides the hand-held mic gain controls. SetHfMicGainStageView sets it to true when
        /// either part of the model's version pair is negative.
        /// </summary>
        public bool hfMicGainInvisibility
        {
            get { return _hfMicGainInvisibility; }
            set
            {
                _hfMicGainInvisibility = value;
                NotifyPropertyChanged("hfMicGainInvisibility");
            }
        }
        #endregion
        #region Action(View->VM)
        /// <summary>
        /// The commands are get-only and assigned once in the constructor, so the View binds to
        /// these same instances for the whole lifetime.
        /// </summary>
        public ICommand PushSetConfig { get; }          //ConfigComponentの設定を書き込むコマンド
        public ICommand PushResetConfig { get; }        //ConfigComponentを初期化するコマンド
        /// <summary>
        /// Show acts only when deviceNameSetting is empty, so a name that has been typed keeps the
        /// hint hidden.
        /// </summary>
        public ICommand HideDefaultDeviceName { get; }  //DefaultNameを非表示にするコマンド
        public ICommand ShowDefaultDeviceName { get; }  //DefaultNameを表示するコマンド
        /// <summary>
        /// 以下のコマンドはUI"?"ボタンが押下されたときToolWindowViewを呼び出す
        /// </summary>
        public ICommand ShowDeviceNameComment { get; }
        /// <summary>
        /// Each Show...Comment command opens CommentWindowView with a fixed id from 0 to 14, set in
        /// the constructor. The ids do not follow declaration order (IC mic gain is 9, equalizer
        /// 10, dual stream 11), so changing a number changes which hint appears.
        /// </summary>
        public ICommand ShowGoldwingModeComment { get; }
        public ICommand ShowUnivAGResComment { get; }
        public ICommand ShowBeepVolComment { get; }
        public ICommand ShowMicGainComment { get; }
        public ICommand ShowTandemShareComment { get; }
        public ICommand ShowSideToneVolComment { get; }
        public ICommand ShowVolumeMemoryComment { get; }
        public ICommand ShowRedialComment { get; }
        public ICommand ShowDualStreamComment { get; }
        public ICommand ShowIcMicGainStageComment { get; }
        public ICommand ShowBLinkSearchSEComment { get; }
        public ICommand ShowMicOffGuidanceComment { get; }
        public ICommand ShowEQComment { get; }
        public ICommand ShowHfMicGainStageComment { get; }
        #endregion
        /// <summary>
        /// Raised for every bindable property; this class itself subscribes to the model's event,
        /// not to this one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged; //データ変更を通知するイベント
        private void NotifyPropertyChanged(string info)
        {
            // With no subscriber, such as during construction before the View binds, the
            // notification is dropped.
            if(PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public ConfigMainViewModel(DeviceControlModel value)
        {
            // Must come first, because every assignment below runs a setter that writes into this
            // model and asks it for the button states.
            deviceControlModel = value;
            // The backing fields start at false, 0 or null, so a setter body runs, and writes back
            // to the model, only when the model's value differs from that default.
            stageBeepSetting = deviceControlModel.VolBeepStageSetting;      //ビープ音の音量の初期化
            goldwingModeSetting = deviceControlModel.GoldwingModeSetting;   //ブロードキャスト有効比率の初期化
            universalAgRestlictionSetting = deviceControlModel.UniversalAgRestlictionSetting;   //ユニバーサルアダプター拘束モードの初期化
            stageSideToneSetting = deviceControlModel.VolSideToneStageSetting;   //サイドトーンの音量の初期化
            deviceNameSetting = deviceControlModel.DeviceNameSetting;       //デバイス名の初期化
            redialSetting = deviceControlModel.RedialSetting;
            dualStreamSetting = deviceControlModel.DualStreamSetting;
            // The mic gains go through helpers that apply the reversed scale instead of copying
            // the raw value.
            SetVMIcMicGainStageSetting();
            bLinkSearchSESetting = deviceControlModel.BLinkSearchSESetting;
            micOffGuidanceSetting = deviceControlModel.MicOffGuidanceSetting;
            SetVMHfMicGainStageSetting();
            //以下のメソッドは上記の初期化即後に実行させる
            CheckVersionChange();
            SetRedialToolTip();
            SetDualStreamToolTip();
            SetIcMicGainStageToolTip();
            SetBLinkSearchSEToolTip();
            SetMicOffGuidanceToolTip();
            SetEqualizerToolTip();
            SetHfMicGainStageView();

            // Subscribed after the initial load, so any event the model raises while the
            // assignments above write into it reaches no handler here.
            deviceControlModel.PropertyChanged += M_To_VM_Config_Main_Handler;

            //ModelからのPropertyChangeイベントを拾うためのPropertyChangedを宣言
            //SetConfigボタンに型指定のプロパティを登録
            PushSetConfig = new RelayCommand(() =>
            {
                LoggerClass.LoggerPush("Set Config Button Pressed");
                // Writing is handed to the model; its outcome comes back later as the
                // WriteConfigComplete event, which opens the result dialog.
                deviceControlModel.WriteConfig();
            });
            //ResetConfigボタンに型指定のプロパティを登録
            PushResetConfig = new RelayCommand(() =>
            {
                LoggerClass.LoggerPush("Reset Config Button Pressed");
                // The reset button only opens a modal SetConfigWindow owned by the main window and
                // passes it the model. The reset outcome comes back later as the
                // ResetConfigComplete event.
                SetConfigWindow window = new SetConfigWindow(deviceControlModel, true, false, false)
                    { Owner = System.Windows.Application.Current.MainWindow };
                window.ShowDialog();
            });
            HideDefaultDeviceName = new RelayCommand(() =>
            {
                defaultDeviceNameVisibility = Visibility.Hidden;
            });
            ShowDefaultDeviceName = new RelayCommand(() =>
            {
                if (deviceNameSetting.Length == 0)
                {
                    defaultDeviceNameVisibility = Visibility.Visible;
                }
            });
            ShowDeviceNameComment = new RelayCommand(() =>
            {
                ShowCommentWindow(0);
            });
            ShowGoldwingModeComment = new RelayCommand(() =>
            {
                ShowCommentWindow(1);
            });
            ShowUnivAGResComment = new RelayCommand(() =>
            {
                ShowCommentWindow(2);
            });
            ShowBeepVolComment = new RelayCommand(() =>
            {
                ShowCommentWindow(3);
            });
            ShowMicGainComment = new RelayCommand(() =>
            {
                ShowCommentWindow(4);
            });
            ShowTandemShareComment = new RelayCommand(() =>
            {
                ShowCommentWindow(5);
            });
            ShowSideToneVolComment = new RelayCommand(() =>
            {
                ShowCommentWindow(6);
            });
            ShowVolumeMemoryComment = new RelayCommand(() =>
            {
                ShowCommentWindow(7);
            });
            ShowRedialComment = new RelayCommand(() =>
            {
                ShowCommentWindow(8);
            });
            ShowIcMicGainStageComment = new RelayCommand(() =>
            {
                ShowCommentWindow(9);
            });
            ShowEQComment = new RelayCommand(() =>
            {
                ShowCommentWindow(10);
            });
            ShowDualStreamComment = new RelayCommand(() =>
            {
                ShowCommentWindow(11);
            });
            ShowBLinkSearchSEComment = new RelayCommand(() =>
            {
                ShowCommentWindow(12);
            });
            ShowMicOffGuidanceComment = new RelayCommand(() =>
            {
                ShowCommentWindow(13);
            });
            ShowHfMicGainStageComment = new RelayCommand(() =>
            {
                ShowCommentWindow(14);
            });
        }

        /// <summary>
        /// 各パラメーターのヒント表示を行うウィンドウを開く
        /// </summary>
        /// <param name="id"></param>
        private void ShowCommentWindow(int id)
        {
            // Writes the id to the log, then opens a modal CommentWindowView that receives the
            // model and the id. ShowDialog blocks until the window closes.
            LoggerClass.LoggerPush("Hint Button Pressed : " + id);
            CommentWindowView commentWindow = new CommentWindowView(deviceControlModel, id)
                { Owner = Window.GetWindow(System.Windows.Application.Current.MainWindow) };
            commentWindow.ShowDialog();
        }

        /// <summary>
        /// バージョンによる有効・無効情報の確認と更新
        /// </summary>
        private void CheckVersionChange()
        {
            // Reads every per-feature flag from the model. It runs from the constructor and from
            // the ConnectedModel and version events, so a change of device or version re-enables
            // or disables each control.
            goldwingModeEnability = deviceControlModel.IsGoldwingSettingEnabled();
            univAGEnability = deviceControlModel.IsUnivAGEnabled();
            TandemShareEnability = deviceControlModel.IsTandemShareSettingEnabled();
            beepVolEnability = deviceControlModel.IsBeepVolEnabled();
            SideToneVolEnability = deviceControlModel.IsSideToneVolEnabled();
            volumeMemoryEnability = deviceControlModel.IsVolumeMemoryEnabled();
            redialEnability = deviceControlModel.IsRedialEnabled();
            dualStreamEnability = deviceControlModel.IsDualStreamEnabled();
            icMicGainStageEnability = deviceControlModel.IsIcMicGainStageEnabled();
            bLinkSearchSEEnability = deviceControlModel.IsBLinkSearchSEEnabled();
            micOffGuidanceEnability = deviceControlModel.IsMicOffGuidanceEnabled();
            equalizerEnability = deviceControlModel.IsEqualizerEnabled();
            hfMicGainStageEnability = deviceControlModel.IsHfMicGainStageEnabled();
            // The equalizer list and its selection are rebuilt here too, so they follow the same
            // device and version changes as the flags.
            SetEqualizerModes();
            //setConfigのenability切り替え
            setConfigEnability = IsSetConfigEnabled();
            //resetのenability切り替え
            resetConfigEnability = IsResetConfigEnabled();
            //スクロールバーの見え方を切り替える
            scrollBarVisibility = (deviceControlModel.connectedModel > 0 && !deviceControlModel.NeedReinstallation())
                ? ScrollBarVisibility.Auto
                : ScrollBarVisibility.Hidden;
            // Panel visibility uses the same connected-and-no-reinstall test as the scrollbar
            // above.
            SetConfigVisibility();
        }

        /// <summary>
        /// Routes model events by property name. Names ending in Setting copy the model value into
        /// the matching property, and bare feature names refresh only the two button flags.
        /// Connection and version names rerun the version checks, the two completion names open a
        /// result dialog, and other names are ignored.
        /// </summary>
        private void M_To_VM_Config_Main_Handler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Handles a change of connected device. If the device is usable, the default name
                // and two settings are refreshed; otherwise DeleteSetting clears the panel. Both
                // paths then rerun the version checks and tooltip builders in the same order as
                // the constructor.
                case "ConnectedModel":
                    //ConfigMainViewの項目を更新
                    if (deviceControlModel.connectedModel > 0 && !deviceControlModel.NeedReinstallation())
                    {
                        // Empty string when the device already has a name, so hint text appears
                        // only for unnamed devices.
                        defaultDeviceName = (deviceControlModel.DeviceName.Length == 0) ? deviceControlModel.GetDefaultDeviceName() : "";
                        goldwingModeSetting = deviceControlModel.GoldwingModeSetting;
                        universalAgRestlictionSetting = deviceControlModel.UniversalAgRestlictionSetting;
                    }
                    else
                    {
                        // Clears the name, beep stage and buttons before CheckVersionChange
                        // recomputes the flags from the model.
                        DeleteSetting();
                    }
                    CheckVersionChange();
                    SetRedialToolTip();
                    SetDualStreamToolTip();
                    SetIcMicGainStageToolTip();
                    SetBLinkSearchSEToolTip();
                    SetMicOffGuidanceToolTip();
                    SetEqualizerToolTip();
                    SetHfMicGainStageView();
                    break;
                // A version A change can alter the default name as well as feature support. The
                // connection test here does not include NeedReinstallation.
                case "DeviceVersionA":
                    if (deviceControlModel.connectedModel > 0)
                    {
                        defaultDeviceName = (deviceControlModel.DeviceName.Length == 0) ? deviceControlModel.GetDefaultDeviceName() : "";
                    }
                    else
                    {
                        defaultDeviceName = "";
                    }
                    CheckVersionChange();
                    break;
                // A version B change reruns only the feature and visibility checks.
                case "DeviceVersionB":
                    CheckVersionChange();
                    break;
                // These two names carry the model's stage values, which are copied straight into
                // the View properties.
                case "VolBeepStageSetting":
                    stageBeepSetting = deviceControlModel.VolBeepStageSetting;
                    break;
                case "VolSideToneStageSetting":
                    stageSideToneSetting = deviceControlModel.VolSideToneStageSetting;
                    break;
                // The default-name hint is shown only for a connected device whose stored name is
                // empty and hidden otherwise; both button flags are re-queried afterwards.
                case "DeviceName":
                    if (deviceControlModel.connectedModel > 0 && deviceControlModel.DeviceName.Length == 0)
                    {
                        defaultDeviceName = deviceControlModel.GetDefaultDeviceName();
                        defaultDeviceNameVisibility = Visibility.Visible;
                    }
                    else
                    {
                        defaultDeviceName = "";
                        defaultDeviceNameVisibility = Visibility.Hidden;
                    }
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    break;
                // Names without the Setting suffix refresh only the two button flags; the matching
                // Setting cases below copy the values.
                case "IcMicGainStage":
                case "MicOffGuidance":
                case "HfMicGainStage":
                case "DualStream":
                case "GoldwingMode":
                case "VolBeepStage":
                case "VolumeMemory":
                case "UniversalAgRestliction":
                case "TandemShare":
                case "VolSideToneStage":
                case "Redial":
                case "BLinkSearchSE":
                case "EqualizerMode":
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    break;
                case "GoldwingModeSetting":
                    goldwingModeSetting = deviceControlModel.GoldwingModeSetting;
                    break;
                case "UniversalAgRestlictionSetting":
                    universalAgRestlictionSetting = deviceControlModel.UniversalAgRestlictionSetting;
                    break;
                case "TandemShareSetting":
                    tandemShareSetting = deviceControlModel.TandemShareSetting;
                    break;
                case "VolumeMemorySetting":
                    volumeMemorySetting = deviceControlModel.VolumeMemorySetting;
                    break;
                case "RedialSetting":
                    redialSetting = deviceControlModel.RedialSetting;
                    break;
                case "DualStreamSetting":
                    dualStreamSetting = deviceControlModel.DualStreamSetting;
                    break;
                // Goes through the helper, so model value m becomes View value 2 - m instead of
                // being copied.
                case "IcMicGainStageSetting":
                    SetVMIcMicGainStageSetting();
                    break;
                case "BLinkSearchSESetting":
                    bLinkSearchSESetting = deviceControlModel.BLinkSearchSESetting;
                    break;
                case "MicOffGuidanceSetting":
                    micOffGuidanceSetting = deviceControlModel.MicOffGuidanceSetting;
                    break;
                // Converts the device value to a list index. A value not in the list selects the
                // default entry; if that changes the index, the setter writes the default value
                // back, replacing the unknown value in the model.
                case "EqualizerModeSetting":
                    equalizerModeIndexSetting = EQValToIndex(deviceControlModel.EqualizerModeSetting);
                    break;
                case "HfMicGainStageSetting":
                    SetVMHfMicGainStageSetting();
                    break;
                case "DeviceNameSetting":
                    deviceNameSetting = deviceControlModel.DeviceNameSetting;
                    break;
                // Download and update progress names re-query both button flags.
                case "updatingPhase":
                case "OnDownloading":
                    setConfigEnability = IsSetConfigEnabled();
                    resetConfigEnability = IsResetConfigEnabled();
                    break;
                // Reports the write outcome in a modal SetConfigWindow that carries the model's
                // Result_WriteConfig. It differs from the reset result dialog only in its first
                // flag.
                case "WriteConfigComplete":
                    var writeResultWindow = new SetConfigWindow(deviceControlModel, false, true, deviceControlModel.Result_WriteConfig)
                        { Owner = System.Windows.Application.Current.MainWindow };
                    writeResultWindow.ShowDialog();
                    break;
                case "ResetConfigComplete":
                    var resetResultWindow = new SetConfigWindow(deviceControlModel, true, true, deviceControlModel.Result_ResetConfig)
                        { Owner = System.Windows.Application.Current.MainWindow };
                    resetResultWindow.ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// 接続されている場合は表示して、されていない場合は非表示にする
        /// </summary>
        private void SetConfigVisibility()
        {
            // The panel and the default-name hint are shown only for a connected model that needs
            // no reinstallation. The hint is made visible whatever the name is; its text comes
            // from defaultDeviceName.
            if (!deviceControlModel.NeedReinstallation() && (deviceControlModel.connectedModel > 0))
            {
                ConfigVisibility = Visibility.Visible;
                defaultDeviceNameVisibility = Visibility.Visible;
            }
            else
            {
                ConfigVisibility = Visibility.Hidden;
                defaultDeviceNameVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// A thin wrapper: whether writing is allowed is decided entirely by the model's
        /// GetSetConfigEnabled.
        /// </summary>
        private bool IsSetConfigEnabled()
        {
            return deviceControlModel.GetSetConfigEnabled();
        }

        /// <summary>
        /// A thin wrapper over the model's GetResetConfigEnabled.
        /// </summary>
        private bool IsResetConfigEnabled()
        {
            return deviceControlModel.GetResetConfigEnabled();
        }

        /// <summary>
        /// True only when a model is connected and its DeviceName is empty; the DeviceName handler
        /// case repeats the same test inline.
        /// </summary>
        private bool IsDefaultNameNeeded()
        {
            if(deviceControlModel.connectedModel > 0 && deviceControlModel.DeviceName.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a device equalizer value to its position in GetEqualizerModes. It returns the first
        /// exact match; with no match it returns the default value's position, or 0 when the
        /// default is not listed. It returns -1 when the equalizer is not enabled. For values {10,
        /// 20, 30} with default 20, value 30 gives 2 and value 99 gives 1.
        /// </summary>
        private int EQValToIndex(int value)
        {
            if (deviceControlModel.IsEqualizerEnabled())
            {
                var modes = deviceControlModel.GetEqualizerModes();
                var defaultValue = deviceControlModel.GetDefaultEqValue();
                int defaultIndex = 0;
                for (int i = 0; i < modes.Count; i++)
                {
                    if (modes[i].val == value) { return i; }
                    // The default's position is needed only when no entry matches, and in that
                    // case the loop has visited every entry, so it is always found if present.
                    if (modes[i].val == defaultValue) { defaultIndex = i; }
                }
                //一致しなかった場合はデフォルト値のインデックスを返す
                return defaultIndex;
            }
            return -1;
        }

        /// <summary>
        /// Reverse of EQValToIndex: with modes {10, 20, 30}, index 2 gives 30, while -1 or 3 gives
        /// the model's default value.
        /// </summary>
        private ushort EQIndexToValue(int index)
        {
            var defaultValue = deviceControlModel.GetDefaultEqValue();
            if (index < 0) { return defaultValue; }
            var modes = deviceControlModel.GetEqualizerModes();
            if (modes.Count <= index) { return defaultValue; }
            return modes[index].val;
        }

        /// <summary>
        /// Model value m becomes View value 2 - m, so model 0 shows as 2. The icMicGainStageSetting
        /// setter then writes 2 - (2 - m) = m back, so the model keeps its value.
        /// </summary>
        private void SetVMIcMicGainStageSetting()
        {
            icMicGainStageSetting = 2 - deviceControlModel.IcMicGainStageSetting;
        }
        /// <summary>
        /// The same reversal over 0 to 4: model 1 shows as View 3 and is written back as 4 - 3 = 1.
        /// </summary>
        private void SetVMHfMicGainStageSetting()
        {
            hfMicGainStageSetting = 4 - deviceControlModel.HfMicGainStageSetting;
        }
        /// <summary>
        /// Builds the availability hint from GetModelName and the minimum version pair, so {2, 1}
        /// gives "V2.1". A negative part clears the text. With no connected model, the previous
        /// text is kept unchanged.
        /// </summary>
        private void SetRedialToolTip()
        {
            if (deviceControlModel.connectedModel > 0)
            {
                var ver = deviceControlModel.GetRedialEnableVersion();
                // Both parts must be zero or more; a single negative part means the model gives no
                // version for this feature.
                if (ver[0] >= 0 && ver[1] >= 0)
                {
                    redialToolTip = "B+COM " + deviceControlModel.GetModelName() + " V" + ver[0] + "." + ver[1] + "以降で利用可能";
                }
                else
                {
                    redialToolTip = "";
                }
            }
        }
        /// <summary>
        /// Same format and rules as SetRedialToolTip, using the dual stream version pair.
        /// </summary>
        private void SetDualStreamToolTip()
        {
            if (deviceControlModel.connectedModel > 0)
            {
                var ver = deviceControlModel.GetDualStreamEnableVersion();
                if (ver[0] >= 0 && ver[1] >= 0)
                {
                    dualStreamToolTip = "B+COM " + deviceControlModel.GetModelName() + " V" + ver[0] + "." + ver[1] + "以降で利用可能";
                }
                else
                {
                    dualStreamToolTip = "";
                }
            }
        }
        /// <summary>
        /// Same format and rules as SetRedialToolTip, using the IC mic gain version pair.
        /// </summary>
        private void SetIcMicGainStageToolTip()
        {
            if (deviceControlModel.connectedModel > 0)
            {
                var ver = deviceControlModel.GetIcMicGainEnableVersion();
                if (ver[0] >= 0 && ver[1] >= 0)
                {
                    icMicGainStageToolTip = "B+COM " + deviceControlModel.GetModelName() + " V" + ver[0] + "." + ver[1] + "以降で利用可能";
                }
                else
                {
                    icMicGainStageToolTip = "";
                }
            }
        }
        /// <summary>
        /// Same format and rules as SetRedialToolTip, using the B+Link search version pair.
        /// </summary>
        private void SetBLinkSearchSEToolTip()
        {
            if (deviceControlModel.connectedModel > 0)
            {
                var ver = deviceControlModel.GetBLinkSearchSEEnableVersion();
                if (ver[0] >= 0 && ver[1] >= 0)
                {
                    bLinkSearchSEToolTip = "B+COM " + deviceControlModel.GetModelName() + " V" + ver[0] + "." + ver[1] + "以降で利用可能";
                }
                else
                {
                    bLinkSearchSEToolTip = "";
                }
            }
        }
        /// <summary>
        /// Same format and rules as SetRedialToolTip, using the mic-off guidance version pair.
        /// </summary>
        private void SetMicOffGuidanceToolTip()
        {
            if (deviceControlModel.connectedModel > 0)
            {
                var ver = deviceControlModel.GetMicOffGuidanceEnableVersion();
                if (ver[0] >= 0 && ver[1] >= 0)
                {
                    micOffGuidanceToolTip = "B+COM " + deviceControlModel.GetModelName() + " V" + ver[0] + "." + ver[1] + "以降で利用可能";
                }
                else
                {
                    micOffGuidanceToolTip = "";
                }
            }
        }
        /// <summary>
        /// Same format and rules as SetRedialToolTip, using the equalizer version pair.
        /// </summary>
        private void SetEqualizerToolTip()
        {
            if (deviceControlModel.connectedModel > 0)
            {
                var ver = deviceControlModel.GetEqualizerEnableVersion();
                if (ver[0] >= 0 && ver[1] >= 0)
                {
                    equalizerToolTip = "B+COM " + deviceControlModel.GetModelName() + " V" + ver[0] + "." + ver[1] + "以降で利用可能";
                }
                else
                {
                    equalizerToolTip = "";
                }
            }
        }
        /// <summary>
        /// Called only from CheckVersionChange. It ends with index -1 when the equalizer is
        /// disabled or lists no modes, and otherwise with the index EQValToIndex finds for the
        /// saved value.
        /// </summary>
        private void SetEqualizerModes()
        {
            // A fresh list is built on every version check. The selection is reset after it,
            // because the old index may not fit the new list. Replacing the list clears the
            // ComboBox selection, which writes the default into the model, so the value is kept first.
            ushort equalizerMode = deviceControlModel.EqualizerModeSetting;
            equalizerModes = new ObservableCollection<string>();
            if (!deviceControlModel.IsEqualizerEnabled()) 
            {
                // Setting -1 makes the setter write the model's default equalizer value, unless
                // the index was already -1.
                equalizerModeIndexSetting = -1;
                return;
            }
            foreach (var mode in deviceControlModel.GetEqualizerModes())
            {
                equalizerModes.Add(mode.name);
            }
            if (equalizerModes.Count == 0) 
            {
                equalizerModeIndexSetting = -1;
                return; 
            }
            // Uses the value saved before the list was replaced, not the model's current value,
            // which may have changed in between.
            equalizerModeIndexSetting = EQValToIndex(equalizerMode);
        }
        /// <summary>
        /// Works like the tooltip builders but also sets hfMicGainInvisibility: a valid version
        /// pair shows the controls and a negative part hides them. Nothing changes when no model is
        /// connected.
        /// </summary>
        private void SetHfMicGainStageView()
        {
            if (deviceControlModel.connectedModel > 0)
            {
                var ver = deviceControlModel.GetHfMicGainEnableVersion();
                if (ver[0] >= 0 && ver[1] >= 0)
                {
                    hfMicGainStageToolTip = "B+COM " + deviceControlModel.GetModelName() + " V" + ver[0] + "." + ver[1] + "以降で利用可能";
                    hfMicGainInvisibility = false;
                }
                else
                {
                    hfMicGainStageToolTip = "";
                    hfMicGainInvisibility = true;
                }
            }
        }

        /// <summary>
        /// Resets the panel when the device is no longer usable. The name and beep stage go through
        /// their setters, so the empty name and stage 0 are written into the model too; the button
        /// flags and scrollbar are set directly.
        /// </summary>
        private void DeleteSetting()
        {
            deviceNameSetting = "";
            setConfigEnability = false;
            resetConfigEnability = false;
            stageBeepSetting = 0;
            scrollBarVisibility = ScrollBarVisibility.Hidden;
        }
    }
}
