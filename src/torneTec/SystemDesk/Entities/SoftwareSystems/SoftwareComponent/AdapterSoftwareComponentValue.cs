namespace torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent
{
    /// <summary>
    /// An adapter software component.
    /// </summary>
    public class AdapterSoftwareComponentValue : SoftwareComponentValue
    {
    }
}
