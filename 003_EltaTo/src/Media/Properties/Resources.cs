namespace EltaTo.Media.Properties
{
    /// <summary>
    /// The media model's string resources; the model files import it as PC but read no entry.
    /// </summary>
    internal class Resources
    {
    }
}
