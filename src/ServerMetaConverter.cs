/*
 * Formats the ServerEntry bound as the first value into one status line of online state, game
 * type, map and player count, leaving out each part that has no value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using DraveVel.Core;

namespace DraveVel
{
    /// <summary>
    /// The status line of a server entry: online state when pinged, game type,
    /// map and player count.
    /// </summary>
    public sealed class ServerMetaConverter : IMultiValueConverter
    {
        public static ServerMetaConverter Instance { get; } = new ServerMetaConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-ServerEntry first value gives an empty line instead of an
            // exception.
            if (values == null || values.Length == 0 || !(values[0] is ServerEntry card)) return "";

            var parts = new List<string>();
            // Online or offline text appears only while Live is true.
            if (card.Live) parts.Add(card.Online ? UiText.S.Get("onlineWord") : UiText.S.Get("offlineWord"));
            if (!string.IsNullOrWhiteSpace(card.GameType)) parts.Add(card.GameType.Trim());
            if (!string.IsNullOrWhiteSpace(card.Map)) parts.Add(card.Map.Trim());
            if (card.Players is int players)
            {
                // With both counts, 5 players of 12 gives "5 / 12"; without a maximum the
                // localized "playing" text is used.
                parts.Add(card.MaxPlayers is int max
                    ? players + " / " + max
                    : UiText.S.Format("playing", players));
            }
            // Parts are separated by three spaces.
            return string.Join("   ", parts);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
