using UnityEngine;

/// <summary>
/// Provides extensions on IRecordable-derived like
/// expecially MonoBehaviours for common tasks.
/// </summary>
public static class IRecordableExtensions
{
  /// <summary>
  /// Returns a Component instance of this IRecordable.
  /// </summary>
  public static Component AsComponent(this IRecordable recordable)
  {
    // Extension methods let any IRecordable call these as if they were members of the object.
    return recordable as Component;
  }

  /// <summary>
  /// Returns this objects instance ID.
  /// </summary>
  public static int GetInstanceID(this IRecordable recordable)
  {
    return recordable.AsComponent().GetInstanceID();
  }

  /// <summary>
  /// Returns the gameobject.
  /// </summary>
  public static GameObject GetGameObject(this IRecordable recordable)
  {
    return recordable.AsComponent().gameObject;
  }
}
