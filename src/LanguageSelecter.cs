/*
 * Provides one shared language source for binding. ChangeCulture sets the culture of a single
 * MessageLabel and then raises a change notification for the MessageLabel property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Globalization;
using IchigoLauncher.Resource;

namespace IchigoLauncher
{

    public class LanguageSelecter : INotifyPropertyChanged
    {
        public static LanguageSelecter Current { get; } = new LanguageSelecter();
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public MessageLabel MessageLabel { get; } = new MessageLabel();
        public event PropertyChangedEventHandler PropertyChanged;
        public void ChangeCulture( string name )
        {
            MessageLabel.Culture = CultureInfo.GetCultureInfo(name);
            // The MessageLabel instance never changes, since it is get-only and created once, so
            // without this event nothing bound through it would be told to refresh.
            RaisePropertyChanged(nameof(MessageLabel));
        }
    }
}
