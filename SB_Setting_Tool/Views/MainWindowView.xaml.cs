/*
 * Hosts the main window: it builds its view model and tab content from the shared dependency
 * object, merges a language resource dictionary, and handles the custom header's drag, minimize,
 * close and link buttons, logging each press. The constructor must run InitializeComponent before
 * it touches named elements, and closeWindow lets other threads close the window through the
 * dispatcher.
 */
using System;
using System.Management;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using Microsoft.Web.WebView2.Core;
using Logger;

namespace SB_Setting_Tool.Views
{
	public partial class MainWindowView : Window
	{

		/// <summary>
		/// Shared container that supplies the device model and the tab content; held for the
		/// window's lifetime.
		/// </summary>
		private Dependency dependency;
		public ResourceDictionary dictionary;

		public MainWindowView(Dependency value)
		{

			this.dependency = value;

			// Must come before any access to UtilityVersionText or MainWindowControl, because the
			// XAML creates those elements here.
			InitializeComponent();

			// The view model receives this window itself along with the device model.
			this.DataContext = new MainWindowViewModel(dependency.deviceControlModel, this);
			MainWindowControl.Content = new TabControlView(dependency);

			dictionary = new();

			//日本語
			if (dependency.deviceControlModel.ToolLanguage == (int)DeviceControlModel.Language.Japanese)
			{
				UtilityVersionText.Text = "ビーコム・ユー";
				dictionary.Source = new Uri("Resources/Lng_ja_WindowResource.xaml", UriKind.Relative);
			}
			else
			{
				UtilityVersionText.Text = "ビーコム・ユー";
				dictionary.Source = new Uri("Resources/Lng_ja_WindowResource.xaml", UriKind.Relative);
			}
			// Merging into the window's resources makes the dictionary's entries reachable by
			// resource lookups in this window's XAML.
			this.Resources.MergedDictionaries.Add(dictionary);

			this.Activate();
			this.Topmost = true;  // 最前面表示
			this.Topmost = false; // 最前面固定解除(全面に表示したい場合は省略)
		}

		public void closeWindow()
		{
			// Invoke runs Close on the UI thread and blocks the caller until it returns, so non-UI
			// threads can close the window.
			this.Dispatcher.Invoke(() => { Close(); });
		}

		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{

		}

		/// <summary>
		/// LeftButtonClickEvent
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Header_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) => DragMove();

		/// <summary>
		/// CloseButtonClickEvent
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonClose_Click(object sender, RoutedEventArgs e)
		{
			LoggerClass.LoggerPush("Close Button Pressed", false, false);
			Close();
		}

		private void ButtonContact_Click(object sender, RoutedEventArgs e)
		{
			LoggerClass.LoggerPush("Contact Button Pressed", false, false);
			Process.Start("https://intercom-vendor.example/contact/");
		}

		/// <summary>
		/// HideButtonClickEvent
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonHide_Click(object sender, RoutedEventArgs e)
		{
			LoggerClass.LoggerPush("Hide Button Pressed", false, false);
			WindowState = WindowState.Minimized;
		}

		private void ButtonHomePageLink_Click(object sender, RoutedEventArgs e)
		{
			LoggerClass.LoggerPush("Home Page Link Pressed", false, false);
			Process.Start("https://intercom-vendor.example/");
		}

		/// <summary>
		/// WindowCLose
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closed(object sender, EventArgs e)
		{
			LoggerClass.LoggerPush("Main Window Closed", false, false);
		}
	}

}
