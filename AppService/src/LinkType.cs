/*
 * Names the kinds of link that ILinkerService.GetLinkString builds for a site and language.
 */
namespace AppService
{
    public enum LinkType
    {
        Home,
        ThanksForRegister,
        Product,
        Support,
        Help,
        Home_Show,
        CustomerCenter,
        Purchase,
        ITunes_Download,
        ReiBoot_Download,
        _4uKey_Download,
        IPhonebackupunlocker_Download,
        Feedback,
        ExportCsvGuide,
        Facebook,
        ReiBoot_Guide,
        Install
    }
}
