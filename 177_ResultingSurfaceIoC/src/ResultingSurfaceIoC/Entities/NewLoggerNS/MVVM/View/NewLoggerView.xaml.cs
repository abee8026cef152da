/*
 * A progress window with up to three levels, each a bar plus a caption that ends in a
 * right-aligned percentage, together with a time line and a log that can be shown or hidden.
 * UpdateProgressBar and SetText store each level's latest value and caption under one lock, so
 * either call can rebuild the full label from both. Every control change goes through that
 * control's Dispatcher.Invoke at Background priority. This lets callers on other threads update
 * the window, and each call blocks until the UI thread has run it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View;
// ReSharper disable All

namespace ResultingSurfaceIoC.Entities.NewLoggerNS.MVVM.View {
	/// <summary>
	/// Interaction logic for NewLoggerView.xaml
	/// </summary>
	public partial class NewLoggerView : Window {
		/// <summary>
		/// Latest value and caption for each level, written under syncObj, so a new caption keeps
		/// the current percentage and a new value keeps the current caption.
		/// </summary>
		private int _firstTimerValue;
		private string _firstText;
		private string _secondText;
		private int _secondValue;
		private int _thirdValue;
		private string _thirdText;
		private readonly object syncObj = new();

		/// <summary>The window with its caption, showing as many progress levels as asked (1 to 3).</summary>
		public NewLoggerView( int levelsCount, string caption ) {
			InitializeComponent();
			Title = caption;
			SetLevelsVisibility( levelsCount );
		}

		/// <summary>
		/// Only the second and third levels are toggled here. A count below 2 collapses both of
		/// them, so 0 or 1 leaves just the first bar and text.
		/// </summary>
		private void SetLevelsVisibility( int count ) {
			var secondLevelVisibility = count >= 2 ? Visibility.Visible : Visibility.Collapsed;
			setElementVisibility( this.secondProgressBar, secondLevelVisibility );
			setElementVisibility( this.secondTextBlock, secondLevelVisibility );

			var thirdLevelVisibility = count >= 3 ? Visibility.Visible : Visibility.Collapsed;
			setElementVisibility( this.thirdProgressBar, thirdLevelVisibility );
			setElementVisibility( this.thirdTextBlock, thirdLevelVisibility );
		}

		private void setElementVisibility( FrameworkElement element, Visibility visibility ) {
			element.Dispatcher.Invoke( () => element.Visibility = visibility, DispatcherPriority.Background );
		}

		/// <summary>Задает значение первого прогрессБара</summary>
		/// <param name="value">Значение</param>
		public void SetFirstValue( int value ) {
			// The label uses the caption last stored by SetText. Before any caption is set, a null
			// caption leaves only the percentage, for example "  5%".
			_ = firstProgressBar.Dispatcher.Invoke( () => firstProgressBar.Value = value, DispatcherPriority.Background );
			SetFirstText( checkText( _firstText, value ) );
		}

		/// <summary>Задает текст первого этапа</summary>
		/// <param name="text">Текст</param>
		public void SetFirstText( string text ) {
			firstTextBlock.Dispatcher.Invoke( () => firstTextBlock.Text = text, DispatcherPriority.Background );
		}

		/// <summary>Задает значение второго прогрессБара</summary>
		/// <param name="value">Значение</param>
		public void SetSecondaryValue( int value ) {
			_ = secondProgressBar.Dispatcher.Invoke( () => secondProgressBar.Value = value, DispatcherPriority.Background );
			SetSecondText( checkText( _secondText, value ) );
		}

		/// <summary>Задает текст второго этапа</summary>
		/// <param name="text">Текст</param>
		public void SetSecondText( string text ) {
			this.secondTextBlock.Dispatcher.Invoke( () => secondTextBlock.Text = text, DispatcherPriority.Background );
		}

		/// <summary>
		/// Private, so the third bar is only reached through UpdateProgressBar with level 2.
		/// </summary>
		private void SetThirdValue( int value ) {
			_ = thirdProgressBar.Dispatcher.Invoke( () => thirdProgressBar.Value = value, DispatcherPriority.Background );
			SetThirdText( checkText( _thirdText, value ) );
		}

		/// <summary>Задает текст третьего этапа</summary>
		/// <param name="text">Текст</param>
		public void SetThirdText( string text ) {
			this.thirdTextBlock.Dispatcher.Invoke( () => thirdTextBlock.Text = text, DispatcherPriority.Background );
		}

		public void AppendLog( string text ) {
			this.logTextBlock.Dispatcher.Invoke( () => logTextBlock.Text += text + "\n", DispatcherPriority.Background );
		}

		/// <summary>
		/// Flips the log between Collapsed and Visible. A Hidden log counts as not collapsed and so
		/// becomes Collapsed.
		/// </summary>
		private void showLog( object sender, RoutedEventArgs e ) {
			logScrollViewer.Dispatcher.Invoke( showLoggerTextWindowButtonText, DispatcherPriority.Background );

			Visibility showLoggerTextWindowButtonText() {
				return logScrollViewer.Visibility = ( logScrollViewer.Visibility.Equals( Visibility.Collapsed ) ) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public void SetTimeText( string text ) {
			this.timeTextBlock.Dispatcher.Invoke( () => timeTextBlock.Text = text, DispatcherPriority.Background );
		}

		/// <summary>Меняет текст указанного этапа</summary>
		/// <param name="envStepName">Название этапа</param>
		/// <param name="level">Уровень этапа</param>
		public void SetText( string envStepName, int level ) {
			// The lock keeps the stored caption and the value used to build the label consistent
			// when calls come from several threads.
			lock ( syncObj ) {
				switch ( level ) {
					case 1:
						_firstText = envStepName;
						SetFirstText( checkText( _firstText, _firstTimerValue ) );
						break;
					case 2:
						_secondText = envStepName;
						SetSecondText( checkText( _secondText, _secondValue ) );
						break;
					case 3:
						_thirdText = envStepName;
						SetThirdText( checkText( _thirdText, _thirdValue ) );
						break;
				}
			}
		}

		/// <summary>
		/// The format pads the number to width 3 with no separator, so ("Loading", 5) gives
		/// "Loading  5%" and ("Loading", 100) gives "Loading100%".
		/// </summary>
		private string checkText( string text, int number ) {
			return text + string.Format( "{0,3}%", number );
		}

		/// <summary>Метод для обновления прогрессБара</summary>
		/// <param name="value">Значение</param>
		/// <param name="level">Его уровень</param>
		public void UpdateProgressBar( int value, int level ) {
			// Levels here are 0, 1 and 2 for the first, second and third bar, while SetText
			// numbers the same bars 1, 2 and 3. Any other level is ignored.
			lock ( syncObj ) {
				switch ( level ) {
					case 0:
						_firstTimerValue = value;
						SetFirstValue( value );
						break;

					case 1:
						_secondValue = value;
						SetSecondaryValue( value );
						break;

					case 2:
						_thirdValue = value;
						this.SetThirdValue( value );
						break;
				}
			}
		}
	}
}
