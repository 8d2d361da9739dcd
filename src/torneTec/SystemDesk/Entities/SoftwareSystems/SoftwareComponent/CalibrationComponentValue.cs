namespace torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent
{
    /// <summary>
    /// A calibration component.
    /// </summary>
    public class CalibrationComponentValue : SoftwareComponentValue
    {
    }
}
