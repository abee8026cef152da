using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using HelixToolkit.Wpf.SharpDX;

namespace RevitWPFConnector.IntermediateModel.UI.ViewModels.Common
{
    /// <summary>
    /// The base of the preview's view models: the camera and the renderer's effects that the window's viewport binds
    /// to (an orthographic camera, as the host's views are), with change notification, and disposal.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        private Camera _camera = new OrthographicCamera();

        private IEffectsManager _effectsManager;

        public event PropertyChangedEventHandler PropertyChanged;

        public Camera Camera
        {
            get => _camera;
            set
            {
                _camera = value;
                OnPropertyChanged();
            }
        }

        public IEffectsManager EffectsManager
        {
            get => _effectsManager;
            set
            {
                _effectsManager = value;
                OnPropertyChanged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
