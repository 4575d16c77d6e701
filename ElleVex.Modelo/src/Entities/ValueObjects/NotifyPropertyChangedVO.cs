/*
 * Base class whose protected NotifyPropertyChanged lets subclass setters announce a property by
 * name; it does nothing when no handler is attached.
 */
using System.ComponentModel;

namespace ElleVex.Entities.ValueObjects
{
    public class NotifyPropertyChangedVO : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
