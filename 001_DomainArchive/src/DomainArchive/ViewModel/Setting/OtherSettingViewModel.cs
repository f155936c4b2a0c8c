/*
 * Holds a single setting, the external trigger stop type.
 */
namespace DomainArchive.ViewModel.Setting
{
    public class OtherSettingViewModel
    {
        public int ExternalTriggerStopType { get; set; }
    }
}
