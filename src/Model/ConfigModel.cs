/*
 * A selectable option made of a numeric ID and a delegate that yields its display text, so
 * ToString computes the text each time it is called, for example after a culture change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IchigoLauncher.Src.Model
{
    public class ConfigModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public int ID { get; set; }
        public Func<string> Name { get; set; }

        public override string ToString()
        {
            return Name();
        }

        /// <summary>
        /// Shared sentinel with no Name; ConfigViewModel assigns it briefly to selections to force
        /// a refresh.
        /// </summary>
        public static ConfigModel Null = new ConfigModel();
    }
}
