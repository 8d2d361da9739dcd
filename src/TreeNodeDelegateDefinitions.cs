namespace torneTec.SystemDesk.Entities.Topology
{
    /// <param name="value">A <see cref="SoftwareSystems.SoftwareComponent.SoftwareComponentValue"/> object.</param>
    public delegate bool SoftwareComponentFilterDelegate(SoftwareSystems.SoftwareComponent.SoftwareComponentValue value);
}
