/*
 * Profile for the ES400 that reports an accelerometer.
 */
namespace ValnoVo
{
    class DeviceSettingsES400 : DeviceSettingsMotorola
    {
        public override bool HasAccelerometer
        {
            get
            {
                return true;
            }
        }
    }
}
