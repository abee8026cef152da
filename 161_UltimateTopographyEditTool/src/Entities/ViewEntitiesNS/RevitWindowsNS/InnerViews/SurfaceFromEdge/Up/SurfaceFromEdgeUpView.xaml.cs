/*
 * Backs the upward surface-from-edge panel. The user control only loads its XAML, while the view
 * model holds the panel's state for binding and turns user actions into signals for the running
 * tool. Changing the selection mode or the chain flag, or invoking either command, records a
 * reason in the shared IoCContainer.CurrentState and then sends Esc through IoCContainer.PressKey,
 * so the running tool can react. The height offset is kept as the typed text and parsed with the
 * unit converter whenever it is needed, and 0 is used when the text does not parse. GetSettings
 * packs the current state back into FromEdgeInitialSettings, the same type the constructor reads
 * from.
 */
using Autodesk.Revit.DB;
using Microsoft.Xaml.Behaviors;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Up
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Interaction logic for SurfaceFromEdgeUpView.xaml
    /// </summary>
    public partial class SurfaceFromEdgeUpView : UserControl
    {
        public SurfaceFromEdgeUpView()
        {
            new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            
            InitializeComponent();
        }
    }

    internal class SurfaceFromEdgeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// _isInit is true only while the constructor copies the initial settings, so the Option
        /// and IsChain setters skip sending Esc for values the user did not change.
        /// </summary>
        private bool _isInit;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(
        [CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(propertyName));
        }
        private Document _document;
        private bool _areContoursInTopoSelectable;
        public Document Document
        {
            get
            {
                return _document;
            }
            set
            {
                _document = value;
                OnPropertyChanged("Document");
            }
        }
        public bool AreContoursInTopoSelectable
        {
            get
            {
                return _areContoursInTopoSelectable;
            }
            set
            {
                _areContoursInTopoSelectable = value;
                OnPropertyChanged("AreContoursInTopoSelectable");
            }
        }
        private SurfaceFromEdgeSelectionMode _option;
        public SurfaceFromEdgeSelectionMode Option
        {
            get
            {
                return this._option;
            }
            set
            {
                _option = value;
                // Outside construction, a mode change is reported with the same EscSender value
                // that IsChain uses, and Esc is pressed so the running tool can react to the new
                // mode.
                if (!_isInit)
                {
                    IoCContainer.CurrentState.EscSender = EscSender.SurfaceFromEdgeIsChainChanged;
                    IoCContainer.PressKey.Esc();
                }

                this.OnPropertyChanged("Option");
            }
        }
        private System.Windows.Visibility _relativeElevationVisibility;
        public System.Windows.Visibility RelativeElevationVisibility
        {
            get
            {
                return this._relativeElevationVisibility;
            }
            set
            {
                this._relativeElevationVisibility = value;
                this.OnPropertyChanged("RelativeElevationVisibility");
            }
        }
        private string _heightOffset;
        public string HeightOffset
        {
            get
            {
                return this._heightOffset;
            }
            set
            {
                // The raw text is stored even when it does not parse, so the box keeps what the
                // user typed, and only the brush shows whether Parse accepted it. For example,
                // text that Parse rejects turns the brush to InvalidBrush while HeightOffset still
                // holds that text.
                _heightOffset = value;
                bool flag;
                double tmpInFeet_marginOfPrincipalDirectionOfROU;
                flag = IoCContainer.UnitsConverter.Parse(value, InternalUnitType.Length, out tmpInFeet_marginOfPrincipalDirectionOfROU);
                TextBoxColorBrush = flag ?
                    ViewColors.ValidBrush :
                    ViewColors.InvalidBrush;
                this.OnPropertyChanged("HeightOffset");
            }
        }
        private System.Windows.Media.SolidColorBrush _textBoxColor;
        public System.Windows.Media.SolidColorBrush TextBoxColorBrush
        {
            get
            {
                return this._textBoxColor;
            }
            set
            {
                _textBoxColor = value;
                this.OnPropertyChanged("TextBoxColorBrush");
            }
        }
        private bool _isChain;
        public bool IsChain
        {
            get
            {
                return this._isChain;
            }
            set
            {
                _isChain = value;
                if (!_isInit)
                {
                    IoCContainer.CurrentState.EscSender = EscSender.SurfaceFromEdgeIsChainChanged;
                    IoCContainer.PressKey.Esc();
                }

                this.OnPropertyChanged("IsChain");
            }
        }
        public SurfaceFromEdgeViewModel
        (Document document , FromEdgeInitialSettings initialSettings)
        {
            Document = document;

            // This is set after Document but before the settings are applied, so the Option and
            // IsChain setters below update state without pressing Esc.
            _isInit = true;

            IsChain = initialSettings.IsChain;
            Option = initialSettings.SelectionMode;
            AreContoursInTopoSelectable = initialSettings.AreContoursInTopoSelectable;
            // Formatting the stored length and assigning it through the setter also initialises
            // TextBoxColorBrush, which no other constructor step sets.
            SetInitialHeightOffset(initialSettings);
            _isInit = false;
        }

        private void SetInitialHeightOffset
        (FromEdgeInitialSettings initialSettings)
        {
            HeightOffset = IoCContainer.UnitsConverter.Format(initialSettings.HeightOffset , InternalUnitType.Length);

        }
        
        public double GetHeight()
        {
            double heightOffset;
            // Unparsable text yields 0 rather than an error, so callers cannot tell an invalid
            // entry from a zero offset.
            if (!IoCContainer.UnitsConverter.Parse(HeightOffset , InternalUnitType.Length , out heightOffset))
            {
                return 0;
            }
            return heightOffset;
        }

        /// <summary>
        /// Each read of these properties builds a new RelayCommand instance.
        /// </summary>
        public RelayCommand InsertCommand => new RelayCommand(Insert, null);
        
        public RelayCommand HeightOffsetCommand => new RelayCommand(MakeHeightOffset, null);

        private void MakeHeightOffset
        (object obj)
        {
            double heightOffset = 0;
            // Nothing is signalled while the text does not parse, so an invalid offset never sets
            // PostAction.MakeHeightOffset. The parsed value itself is not kept here.
            if (!IoCContainer.UnitsConverter.Parse(HeightOffset , InternalUnitType.Length , out heightOffset))
            {
                return;
            }

            IoCContainer.CurrentState.PostAction = PostAction.MakeHeightOffset;
            IoCContainer.PressKey.Esc();
        }

        private void Insert
        (object obj)
        {
            // PostAction is set before Esc is pressed so that whatever handles the key can tell
            // why it was sent.
            IoCContainer.CurrentState.PostAction = PostAction.Insert;
            IoCContainer.PressKey.Esc();
        }

        public FromEdgeInitialSettings GetSettings()
        {
            double heightOffset;
            // This uses the same fallback as GetHeight: text that Parse rejects is saved as an
            // offset of 0.
            var heightOffsetBuf = IoCContainer.UnitsConverter.Parse(HeightOffset , InternalUnitType.Length , out heightOffset) ?
            heightOffset : 0;

            return new FromEdgeInitialSettings(Option, AreContoursInTopoSelectable, IsChain, heightOffsetBuf);
        }
    }
}
