/*
 * Represents one place that holds a set of serial numbers. HasSerial and DisplayName follow
 * whether that set is empty and are announced through PropertyChanged so bound views refresh. Two
 * places are equal when their PlaceId matches.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MelsaBex.Types
{
    public class TortevoPlace : IEquatable<TortevoPlace>, INotifyPropertyChanged
    {
        private bool _hasSerial;

        public bool HasSerial
        {
            get => _hasSerial;
            private set
            {
                if (_hasSerial != value)
                {
                    _hasSerial = value;
                    OnPropertyChanged(nameof(HasSerial));
                }
            }
        }

        public string PlaceId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// For example, a place named "Desk 4" with at least one serial shows as "(🔗) Desk 4".
        /// </summary>
        public string DisplayName => HasSerial ? $"(🔗) {Name}" : Name;
        /// <summary>
        /// HasSerial and DisplayName track this set only through AddSerial, RemoveSerial and the
        /// constructor.
        /// </summary>
        public HashSet<string> SerialNumbers { get; set; } = new HashSet<string>();

        public TortevoPlace(string placeId, string name, IEnumerable<string> serialNumbers = null)
        {
            PlaceId = placeId;
            Name = name;

            // A null list leaves the set empty, and duplicate serials collapse into one entry.
            if (serialNumbers != null)
            {
                foreach (var s in serialNumbers) SerialNumbers.Add(s);
            }

            UpdateHasSerial();
        }

        // equality
        public bool Equals(TortevoPlace other) => other?.PlaceId == PlaceId;

        public void AddSerial(string serial)
        {
            // Add and Remove return false when nothing changed, so repeats raise no notifications.
            if (SerialNumbers.Add(serial))
            {
                UpdateHasSerial();
            }
        }
        public void RemoveSerial(string serial)
        {
            if (SerialNumbers.Remove(serial))
            {
                UpdateHasSerial();
            }
        }

        private void UpdateHasSerial()
        {
            HasSerial = SerialNumbers.Count > 0;
            // DisplayName is computed, so it must be announced by hand. It is raised on every
            // change, even when HasSerial stays true.
            OnPropertyChanged(nameof(DisplayName));
        }

        /* ---------- INotifyPropertyChanged plumbing ---------- */
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
