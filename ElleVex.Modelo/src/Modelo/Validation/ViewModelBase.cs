using System.ComponentModel;
using System.Diagnostics;

namespace ElleVex.Modelo.Validation
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Compiled into DEBUG builds only. Elsewhere the calls are removed, so nothing may depend
        /// on them.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChangedCompleted runs after subscribers are notified, even when there are none.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            this.PropertyChangedCompleted(propertyName);
        }

        // abstract vs virtual esta bien. Pero en muchos casos nunca lo uso en el caso de las ventanas.
        //  Entonces hay que hacerlo virtual, 
        protected virtual void PropertyChangedCompleted(string propertyName)
        {
        }
    }
}
