using System.Drawing;

namespace GNSS
{
    /// <summary>
    /// User-interface services that the host program hands in through Application.MMI.
    /// </summary>
    public interface IManMachineInterface
    {
        string GetLocalizedString(string value);

        Image GetImage(string value);
    }
}
