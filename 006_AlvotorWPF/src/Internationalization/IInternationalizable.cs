using System.Collections.Generic;

namespace Alvotor.WPF.Internationalization
{
    /// <summary>
    /// An object whose texts can be translated: it lists the keys to put in a language dictionary.
    /// </summary>
    public interface IInternationalizable
    {
        List<string> InternationalizationKeys();
    }
}
