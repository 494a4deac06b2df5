using System.ComponentModel;
using Xamarin.Forms;

namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// Change notice for the cached models. Their properties are plain, so a caller that edits an
    /// item raises RaiseObjChange afterwards and every binding to the item reads it again.
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty property name tells Forms that every property may have changed.
        /// </summary>
        public void RaiseObjChange()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        public void RaisePropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A catalogue row shown as a tab or chip: the selected one gets the header blue as its border
    /// and underline.
    /// </summary>
    public abstract class SelectableModel : BaseModel
    {
        public bool IsSelected { get; set; }

        public Color BorderColor => IsSelected ? Color.FromHex("#0697DB") : Color.Transparent;
    }
}
