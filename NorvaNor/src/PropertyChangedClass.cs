using System.ComponentModel;

namespace NorvaNor
{
    /// <summary>Base of the screen's display models: raises PropertyChanged by property name.</summary>
    public abstract class PropertyChangedClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
