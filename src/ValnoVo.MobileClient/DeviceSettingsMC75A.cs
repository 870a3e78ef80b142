/*
 * Profile for the MC75A that turns off rotated text.
 */
namespace ValnoVo
{
    class DeviceSettingsMC75A : DeviceSettingsMotorola
    {
        public override bool SupportsRotatedText
        {
            get
            {
                return false;
            }
        }
    }
}
