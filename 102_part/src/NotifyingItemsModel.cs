using System.ComponentModel;
using ResultingSurfaceIoC.Annotations;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

/// <summary>
/// Raises a change only when the whole list is replaced. Adding or removing items in the list
/// raises no notification.
/// </summary>
internal sealed class NotifyingItemsModel : INotifyPropertyChanged
{
   public NotifyingItemsModel(System.Collections.Generic.IList<ItemRecord> items)
   {
      Items = items;
   }

   public event PropertyChangedEventHandler PropertyChanged;

   [NotifyPropertyChangedInvocator]
   protected void OnPropertyChanged(string propertyName)
   {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
   }

   public System.Collections.Generic.IList<ItemRecord> Items
   {
      get => this.items;
      set
      {
         this.items = value;
         // Raises the notification on every assignment, even when the same list is assigned again.
         this.OnPropertyChanged(nameof(this.Items));
      }
   }

   private System.Collections.Generic.IList<ItemRecord> items;
}
