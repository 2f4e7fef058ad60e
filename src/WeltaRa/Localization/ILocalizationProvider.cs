/*
 * Maps a key string to its translated text.
 */
using System;

namespace WeltaRa.Localization
{
    public interface ILocalizationProvider
    {
        String Translate(String key);
    }
}
