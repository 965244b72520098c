/*
 * Exposes ObservableCollection's protected notification methods, so outside code can raise
 * PropertyChanged or CollectionChanged itself, for example sending a Reset so bound views reload
 * after bulk edits.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Alvotor.Utilities.Observables {
    public class ObservableCollectionEx<T> : ObservableCollection<T> {
        public void TriggerPropertyChanged(PropertyChangedEventArgs e) {
            this.OnPropertyChanged(e);
        }
        public void TriggerCollectionChanged(NotifyCollectionChangedEventArgs e) {
            this.OnCollectionChanged(e);
        }
        public void TriggerReset() {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
