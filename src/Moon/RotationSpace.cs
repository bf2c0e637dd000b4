/*
 * Chooses whether a rotation is handled in two or three dimensions.
 */
namespace Moon
{
    public enum RotationSpace
    {
        Rotation2D,
        Rotation3D
    }
}
