namespace torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent
{
    /// <summary>
    /// An atomic software component.
    /// </summary>
    public class AtomicSoftwareComponentValue : SoftwareComponentValue
    {
    }
}
