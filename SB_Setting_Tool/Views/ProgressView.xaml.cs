/*
 * Builds the update-progress control shown inside a confirmation window: it logs the opening,
 * creates its view model from the device model and that window, merges a language resource
 * dictionary and sets the host window's title.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using Logger;

namespace SB_Setting_Tool.Views
{
	/// <summary>
	/// ProgressView.xaml の相互作用ロジック
	/// </summary>
	public partial class ProgressView : UserControl
	{
		DeviceControlModel deviceControlModel;
		ConfirmationWindowView confirmationWindowView;
		ProgressViewModel progressViewModel;
		public ResourceDictionary dictionary;

		public ProgressView(DeviceControlModel deviceControlModel, ConfirmationWindowView confirmationWindowView)
		{
			LoggerClass.LoggerPush("Progress Window Open", false, false);

			this.deviceControlModel = deviceControlModel;
			this.confirmationWindowView = confirmationWindowView;

			InitializeComponent();
			// Kept in a field as well as in DataContext; it shares the host confirmation window
			// with this view.
			this.progressViewModel = new(deviceControlModel, confirmationWindowView);
			this.DataContext = progressViewModel;

			this.dictionary = new();

			if(deviceControlModel.ToolLanguage == (int)DeviceControlModel.Language.Japanese)
			{
				this.dictionary.Source = new Uri("Resources/Lng_ja_ProgressResource.xaml", UriKind.Relative);
				// The title is set on the host window, not on this control.
				this.confirmationWindowView.Title = "アップデート";
			}
			else
			{
				this.dictionary.Source = new Uri("Resources/Lng_ja_ProgressResource.xaml", UriKind.Relative);
				this.confirmationWindowView.Title = "アップデート";
			}

			this.Resources.MergedDictionaries.Add(dictionary);
		}

	}
}
