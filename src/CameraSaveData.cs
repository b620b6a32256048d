/// <summary>
/// Immutable snapshot of eight float camera values: zoom, the rotations of a parent and of the
/// camera, the parent's X and Z position and the camera's full X, Y and Z position. The constructor
/// sets each value once, and get-only properties expose them.
/// </summary>
public class CameraSaveData
{
    public CameraSaveData(float zoom, float parentRotation, float camRotation, float parentPositionX, float parentPositionZ, float camPositionX, float camPositionY, float camPositionZ)
    {
        Zoom = zoom;
        ParentRotation = parentRotation;
        CamRotation = camRotation;
        ParentPositionX = parentPositionX;
        ParentPositionZ = parentPositionZ;
        CamPositionX = camPositionX;
        CamPositionY = camPositionY;
        CamPositionZ = camPositionZ;
    }

    public float Zoom { get; }
    public float ParentRotation { get; }
    public float CamRotation { get; }
    public float ParentPositionX { get; }
    public float ParentPositionZ { get; }
    public float CamPositionX { get; }
    public float CamPositionY { get; }
    public float CamPositionZ { get; }
}
