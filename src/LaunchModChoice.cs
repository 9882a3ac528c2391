/*
 * Holds one mod's selection and favourite flags for binding, and calls the persist callback
 * whenever either flag actually changes. Required mods are pinned: they start selected, stay
 * selected and can never be favourites.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DraveVel
{
    /// <summary>
    /// One mod in the Play screen's Mods strip, with its selection and
    /// favourite state. Changes are saved through the given callback.
    /// </summary>
    public sealed class LaunchModChoice : Observable
    {
        private readonly Action _persist;
        private bool _selected;
        private bool _favourite;

        public LaunchModChoice(string id, string label, bool required, bool selected, bool favourite, int order, Action persist)
        {
            Id = id;
            Label = string.IsNullOrWhiteSpace(label) ? id : label;
            Required = required;
            Order = order;
            // Required wins over the passed flags: required=true with selected=false and
            // favourite=true yields Selected true and Favourite false.
            _selected = required || selected;
            _favourite = !required && favourite;
            _persist = persist;
            // The command only flips Favourite, so the setter's rules and saving apply to it too;
            // it completes synchronously.
            ToggleFavouriteCommand = new AsyncCommand(() => { Favourite = !Favourite; return Task.CompletedTask; });
        }

        public string Id { get; }
        public string Label { get; }
        public bool Required { get; }
        public int Order { get; }
        public bool CanToggle { get { return !Required; } }
        public bool CanFavourite { get { return !Required; } }
        public ICommand ToggleFavouriteCommand { get; }

        public string FavouriteTip { get { return _favourite ? UiText.S.Get("removeTop") : UiText.S.Get("keepTop"); } }
        public void RefreshTip() { Notify("FavouriteTip"); }

        // A required one is forced on and stays there.
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (Required)
                {
                    // Assigning false to a required mod still stores true, and persist is not
                    // called.
                    Set(ref _selected, true);
                    return;
                }
                var before = _selected;
                Set(ref _selected, value);
                // Persist runs only when the stored value differs from the one before, so setting
                // the same value twice saves once.
                if (before != _selected) _persist();
            }
        }

        public bool Favourite
        {
            get { return _favourite; }
            set
            {
                if (!CanFavourite) return;
                var before = _favourite;
                Set(ref _favourite, value);
                if (before == _favourite) return;
                // The tooltip text depends on _favourite, so its change is raised before saving.
                Notify("FavouriteTip");
                _persist();
            }
        }
    }
}
