/*
 * Holds one displayed check row: a name, an icon, status text with its brush, and an optional
 * action button bound to a command. Status, StatusColor, ShowButton and ButtonText raise
 * PropertyChanged on every set, even when the value is unchanged, so bound views refresh as
 * services report results.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace _albenix.Models
{
    public class CheckItem : INotifyPropertyChanged
    {
        private string _status;
        private Brush _statusColor;
        private bool _showButton;
        private string _buttonText;

        /// <summary>
        /// Name, IconPath and ActionCommand raise no change notice, so a view only sees the values
        /// set before it binds.
        /// </summary>
        public string Name { get; set; }
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged();
            }
        }
        public Brush StatusColor
        {
            get => _statusColor;
            set
            {
                _statusColor = value;
                OnPropertyChanged();
            }
        }
        public string IconPath { get; set; }

        public bool ShowButton
        {
            get => _showButton;
            set
            {
                _showButton = value;
                OnPropertyChanged();
            }
        }
        public string ButtonText
        {
            get => _buttonText;
            set
            {
                _buttonText = value;
                OnPropertyChanged();
            }
        }
        public ICommand ActionCommand { get; set; } // 统一的按钮命令

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property, so setting Status raises the event with
        /// "Status".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
