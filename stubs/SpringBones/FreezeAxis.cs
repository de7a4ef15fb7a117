// Stand-in for the spring bone package's FreezeAxis (the package is not available here): the axis a bone may not swing about.
namespace Framework.SpringBones
{
    public enum FreezeAxis
    {
        None,
        X,
        Y,
        Z
    }
}
