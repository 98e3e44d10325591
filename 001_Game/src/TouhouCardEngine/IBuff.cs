namespace TouhouCardEngine
{
    public interface IBuff
    {
        int instanceID { get; }
    }
}
