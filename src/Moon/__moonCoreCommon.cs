/*
 * Moves a GameObject's position, and optionally its rotation, toward a set of target transforms,
 * and adds wind-time shader globals, an error-logging helper, and the enums and interfaces these
 * and other components use. Targets are copied from the serialized reference list into a runtime
 * cache by RefreshCache, which runs on enable, after AddTarget or ClearTargets, and on every
 * edit-mode frame. Update drives the follow in the editor and for objects without a Rigidbody, and
 * FixedUpdate drives it for objects with one. Each step drops destroyed targets, then builds a
 * position from the targets' midpoint, per-axis min/max overrides, the offset, axis locks and the
 * follow mode, and optionally builds a rotation.
 */
using System.Collections.Generic;
using System.Linq;

namespace Moon
{
	[UnityEngine.ExecuteInEditMode]
	public class UberTransformFollow : UnityEngine.MonoBehaviour, IRefreshCache
	{
		// Fields
		public static List<UberTransformFollow> All = new List<UberTransformFollow>();
		/// <summary>
		/// When assigned, rotation looks at this transform instead of being derived from the
		/// targets.
		/// </summary>
		[TransformForBoneSelection(-18f)]
		public UnityEngine.Transform LootAtTarget;
		[UnityEngine.SerializeField]
		public List<MoonReference<UnityEngine.Transform>> TargetsMoon = new List<MoonReference<UnityEngine.Transform>>();
		/// <summary>
		/// These axis flags are read only in RefreshCache, so changing them at runtime needs a
		/// RefreshCache before it has any effect.
		/// </summary>
		public bool FollowX;
		public bool FollowY;
		public bool FollowZ;
		public bool FollowRotation;
		public RotationSpace RotationSpace;
		public FollowPositionModifier FollowPositionModifierX;
		public FollowPositionModifier FollowPositionModifierY;
		public FollowPositionModifier FollowPositionModifierZ;
		public FollowRotationModifier FollowRotationModifier;
		public FollowMode PositionFollowMode;
		public FollowMode RotationFollowMode;
		public float PositionInterpolationSpeed;
		public float RotationInterpolationSpeed;
		public OffsetSpace OffsetSpace;
		public UnityEngine.Vector3 PositionOffset;
		public UnityEngine.Vector3 RotationOffset;
		private UnityEngine.Transform m_transform;
		private UnityEngine.Vector3 m_desiredPosition;
		private UnityEngine.Vector3 m_desiredRotation;
		/// <summary>
		/// Holds 1 on each followed axis and 0 on each locked axis; ProcessLocks uses it as a
		/// per-axis mask.
		/// </summary>
		private UnityEngine.Vector3 m_lockVectorScale;
		private bool bs;
		private List<UnityEngine.Transform> m_targets = new List<UnityEngine.Transform>();

		// Properties
		public bool IsPhysicsDriven { get; private set; }
		private int TargetCount { get { return m_targets.Count; } }
		private UnityEngine.Transform MyTransform { get { return m_transform; } }

		// Methods

		private UnityEngine.Transform GetTarget(int idx) { return m_targets[idx]; }

		/// <summary>
		/// Unity's overloaded == treats destroyed objects as null, so destroyed targets leave the
		/// cache, while the serialized TargetsMoon list keeps its entries.
		/// </summary>
		private void ClearNullTargetsRuntime() { m_targets.RemoveAll(target => target == null); }

		protected void OnEnable()
		{
			All.Add(this);
			RefreshCache();
		}

		protected void OnDisable() { All.Remove(this); }

		public void RefreshCache()
		{
			m_targets.Clear();
			foreach (MoonReference<UnityEngine.Transform> target in TargetsMoon)
			{
				if (target.IsSet())
				{
					m_targets.Add(target.transform);
				}
			}
			// Example: FollowX and FollowZ on with FollowY off gives (1, 0, 1).
			m_lockVectorScale = new UnityEngine.Vector3(FollowX ? 1f : 0f, FollowY ? 1f : 0f, FollowZ ? 1f : 0f);
		}

		private void Awake()
		{
			m_transform = transform;
			IsPhysicsDriven = GetComponent<UnityEngine.Rigidbody>() != null;
		}

		public void AddTarget(UnityEngine.Transform target)
		{
			TargetsMoon.Add(new MoonReference<UnityEngine.Transform>(target));
			RefreshCache();
		}

		public void ClearTargets()
		{
			TargetsMoon.Clear();
			RefreshCache();
		}

		public UnityEngine.Vector3 DoPosition(float deltaTime)
		{
			// The per-axis modifiers override the midpoint one axis at a time. Example: targets at
			// (0,0,0) and (4,2,0) with X set to Max give midpoint (2,1,0), then (4,1,0).
			UnityEngine.Vector3 targetPosition = ProcessFollowModifierZ(ProcessFollowModifierY(ProcessFollowModifierX(MidPoint())));
			// A Local offset is turned by this object's own current rotation, not by any target's.
			targetPosition += OffsetSpace == OffsetSpace.Local ? MyTransform.rotation * PositionOffset : PositionOffset;
			return ProcessPosition(deltaTime, targetPosition);
		}

		public UnityEngine.Vector3 DoRotation(float deltaTime)
		{
			UnityEngine.Vector3 targetRotation;
			// Priority: a look-at target wins, then linear regression, then the average of the
			// targets' rotations.
			if (LootAtTarget != null)
			{
				targetRotation = RotationSpace == RotationSpace.Rotation2D
					? new UnityEngine.Vector3(0f, 0f, ComputeLookRotation2D(MyTransform.position, LootAtTarget.position))
					: ComputeLookRotation3D(MyTransform.position, LootAtTarget.position);
			}
			else if (FollowRotationModifier == FollowRotationModifier.LinearRegression)
			{
				// The regression branch ignores RotationSpace and always yields a rotation about z
				// only.
				targetRotation = new UnityEngine.Vector3(0f, 0f, LinearRegressionBasedRotation2D());
			}
			else
			{
				targetRotation = RotationSpace == RotationSpace.Rotation2D
					? new UnityEngine.Vector3(0f, 0f, ComputeAvgRotation2D())
					: ComputeAvgRotation3D();
			}
			// RotationOffset is added in Euler degrees after the base rotation is picked.
			return ProcessRotation(deltaTime, targetRotation + RotationOffset);
		}

		public void EditorUpdate(float deltaTime)
		{
			// Rebuilding the cache every editor frame makes inspector edits to targets and axis
			// flags show at once.
			RefreshCache();
			RuntimeUpdate(deltaTime);
		}

		public void RuntimeUpdate(float deltaTime)
		{
			ClearNullTargetsRuntime();
			// Returning here also protects MidPoint from dividing by zero, the Min/Max helpers
			// from throwing on an empty sequence, and ComputeAvgRotation3D from indexing an empty
			// list.
			if (TargetCount == 0)
			{
				return;
			}
			MyTransform.position = DoPosition(deltaTime);
			if (FollowRotation)
			{
				MyTransform.eulerAngles = DoRotation(deltaTime);
			}
		}

		private void Update()
		{
			// ExecuteInEditMode makes Update run outside play mode, and that path goes through
			// EditorUpdate.
			if (!UnityEngine.Application.isPlaying)
			{
				EditorUpdate(UnityEngine.Time.deltaTime);
			}
			else if (!IsPhysicsDriven)
			{
				RuntimeUpdate(UnityEngine.Time.deltaTime);
			}
		}

		private void FixedUpdate()
		{
			if (IsPhysicsDriven)
			{
				RuntimeUpdate(UnityEngine.Time.fixedDeltaTime);
			}
		}

		private UnityEngine.Vector3 ProcessPosition(float deltaTime, UnityEngine.Vector3 targetPosition)
		{
			UnityEngine.Vector3 currentPosition = MyTransform.position;
			m_desiredPosition = ProcessLocks(targetPosition, currentPosition);
			switch (PositionFollowMode)
			{
				case FollowMode.Exact: return m_desiredPosition;
				// MoveTowards never overshoots. Example: speed 5 and deltaTime 0.02 move at most
				// 0.1 units toward the goal this step.
				case FollowMode.Interpolated: return UnityEngine.Vector3.MoveTowards(currentPosition, m_desiredPosition, PositionInterpolationSpeed * deltaTime);
				// FollowMode.None leaves the position unchanged.
				default: return currentPosition;
			}
		}

		private UnityEngine.Vector3 ProcessLocks(UnityEngine.Vector3 targetPosition, UnityEngine.Vector3 currentPosition)
		{
			// Example: target (4,1,0), current (0,5,3) and mask (1,0,1) give (4,5,0), so the
			// locked y keeps its current value.
			return UnityEngine.Vector3.Scale(targetPosition, m_lockVectorScale) + UnityEngine.Vector3.Scale(currentPosition, UnityEngine.Vector3.one - m_lockVectorScale);
		}

		private UnityEngine.Vector3 ProcessFollowModifierX(UnityEngine.Vector3 targetPosition)
		{
			if (FollowPositionModifierX != FollowPositionModifier.Center)
			{
				// Any value other than Min, which means Max, takes the highest coordinate among
				// the targets.
				targetPosition.x = FollowPositionModifierX == FollowPositionModifier.Min ? LowestX() : HighestX();
			}
			return targetPosition;
		}

		private UnityEngine.Vector3 ProcessFollowModifierY(UnityEngine.Vector3 targetPosition)
		{
			if (FollowPositionModifierY != FollowPositionModifier.Center)
			{
				targetPosition.y = FollowPositionModifierY == FollowPositionModifier.Min ? LowestY() : HighestY();
			}
			return targetPosition;
		}

		private UnityEngine.Vector3 ProcessFollowModifierZ(UnityEngine.Vector3 targetPosition)
		{
			if (FollowPositionModifierZ != FollowPositionModifier.Center)
			{
				targetPosition.z = FollowPositionModifierZ == FollowPositionModifier.Min ? LowestZ() : HighestZ();
			}
			return targetPosition;
		}

		private UnityEngine.Vector3 MidPoint()
		{
			UnityEngine.Vector3 sum = UnityEngine.Vector3.zero;
			foreach (UnityEngine.Transform target in m_targets)
			{
				sum += target.position;
			}
			// TargetCount is above zero here because RuntimeUpdate returns early for an empty
			// cache.
			return sum / TargetCount;
		}

		/// <summary>
		/// Enumerable Max and Min throw on an empty list, so these rely on the same non-empty
		/// guard.
		/// </summary>
		private float HighestX() { return m_targets.Max(target => target.position.x); }

		private float LowestX() { return m_targets.Min(target => target.position.x); }

		private float HighestY() { return m_targets.Max(target => target.position.y); }

		private float LowestY() { return m_targets.Min(target => target.position.y); }

		private float HighestZ() { return m_targets.Max(target => target.position.z); }

		private float LowestZ() { return m_targets.Min(target => target.position.z); }

		private UnityEngine.Vector3 ProcessRotation(float deltaTime, UnityEngine.Vector3 targetRotationEuler)
		{
			UnityEngine.Vector3 currentRotation = MyTransform.eulerAngles;
			m_desiredRotation = targetRotationEuler;
			float step = RotationInterpolationSpeed * deltaTime;
			switch (RotationFollowMode)
			{
				case FollowMode.Exact: return m_desiredRotation;
				// MoveTowardsAngle takes the shorter way around. Example: current 350, desired 10
				// and step 5 give 355.
				case FollowMode.Interpolated: return new UnityEngine.Vector3(
					UnityEngine.Mathf.MoveTowardsAngle(currentRotation.x, m_desiredRotation.x, step),
					UnityEngine.Mathf.MoveTowardsAngle(currentRotation.y, m_desiredRotation.y, step),
					UnityEngine.Mathf.MoveTowardsAngle(currentRotation.z, m_desiredRotation.z, step));
				default: return currentRotation;
			}
		}

		private float ComputeAvgRotation2D() { return ComputeAvgRotation3D().z; }

		private UnityEngine.Vector3 ComputeAvgRotation3D()
		{
			// Angles are averaged as signed differences from the first target to avoid
			// wrap-around. Example: z at 350 and 10 gives differences 0 and 20, so the result is
			// 350 + 10 = 360, where a plain mean would give 180.
			UnityEngine.Vector3 first = m_targets[0].eulerAngles;
			UnityEngine.Vector3 sum = UnityEngine.Vector3.zero;
			foreach (UnityEngine.Transform target in m_targets)
			{
				UnityEngine.Vector3 angles = target.eulerAngles;
				sum += new UnityEngine.Vector3(UnityEngine.Mathf.DeltaAngle(first.x, angles.x),
					UnityEngine.Mathf.DeltaAngle(first.y, angles.y), UnityEngine.Mathf.DeltaAngle(first.z, angles.z));
			}
			return first + sum / TargetCount;
		}

		public float ComputeLookRotation2D(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
		{
			// Gives the heading of to as seen from from in the xy plane, in degrees from +x,
			// within −180 to 180.
			return UnityEngine.Mathf.Atan2(to.y - from.y, to.x - from.x) * UnityEngine.Mathf.Rad2Deg;
		}

		public UnityEngine.Vector3 ComputeLookRotation3D(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
		{
			// Builds the Euler angles of a rotation whose forward axis points from from toward to,
			// using the default world-up.
			return UnityEngine.Quaternion.LookRotation(to - from).eulerAngles;
		}

		/// <summary>
		/// The angle of the least-squares line through the targets' x,y positions.
		/// </summary>
		public float LinearRegressionBasedRotation2D()
		{
			UnityEngine.Vector3 mean = MidPoint();
			float sxx = 0f;
			float sxy = 0f;
			foreach (UnityEngine.Transform target in m_targets)
			{
				UnityEngine.Vector3 d = target.position - mean;
				sxx += d.x * d.x;
				sxy += d.x * d.y;
			}
			// Atan2(sxy, sxx) is the angle of the slope sxy/sxx without dividing by zero. Since
			// sxx is never negative, the result lies between −90 and 90. Example: targets (0,0)
			// and (2,2) give sxx = 2 and sxy = 2, so 45°.
			return UnityEngine.Mathf.Atan2(sxy, sxx) * UnityEngine.Mathf.Rad2Deg;
		}
	}

	public static class MoonDebugUtils
	{
		// Methods

		public static void LogException(string message, System.Exception ex, UnityEngine.Object context)
		{
			// Logs the message first and then the exception, both linked to the same context
			// object.
			UnityEngine.Debug.LogError(message, context);
			UnityEngine.Debug.LogException(ex, context);
		}
	}

	public static class ShaderTimeUtils
	{
		// Fields
		public static readonly int _WindTime = UnityEngine.Shader.PropertyToID("_WindTime");
		public static readonly int _LastWindTime = UnityEngine.Shader.PropertyToID("_LastWindTime");
		private static float s_windTime;
		/// <summary>
		/// Starting at −1 ensures the first AdvanceWind call runs, since Time.frameCount is never
		/// negative.
		/// </summary>
		private static int s_frameCnt = -1;

		// Methods

		public static void SetWindTime(float time)
		{
			// The old value is published as _LastWindTime before being replaced, so shaders can
			// read both the previous and the current wind time.
			UnityEngine.Shader.SetGlobalFloat(_LastWindTime, s_windTime);
			s_windTime = time;
			UnityEngine.Shader.SetGlobalFloat(_WindTime, time);
		}

		public static void AdvanceWind(float time)
		{
			// Only the first call in a frame advances the wind. Example: at 1.0, two
			// AdvanceWind(0.02) calls in one frame leave it at 1.02.
			if (s_frameCnt == UnityEngine.Time.frameCount)
			{
				return;
			}
			s_frameCnt = UnityEngine.Time.frameCount;
			SetWindTime(s_windTime + time);
		}
	}
}

public enum ApplicationState
{
	NotRunning = 0,
	Starting = 1,
	Playing = 2,
	Quiting = 3
}

public enum CompareMethod
{
	EqualTo = 0,
	GreaterThan = 1,
	LessThan = 2,
	GreaterOrEqualTo = 3,
	LessOrEqualTo = 4
}

public interface IAlphaBlendModeController
{
	// Properties
	UnityEngine.GameObject OpaqueObject { get; }
	UnityEngine.GameObject AlphaBlendObject { get; }
}

public class ContextNode
{
}

public interface ICondition
{
	// Methods
	bool Validate(ContextNode context);
}

public interface ICustomConditionDefinition
{
	// Methods
	string[] GetAllConditionNames();
	int[] GetAllConditionGuids();
	string GetConditionNameFromGuid(int guid);
	bool IsConditionGuidValid(int guid);
	bool Validate(int conditionGuid);
}

public interface IDynamicGraphicHierarchyMultipleTargets
{
	// Methods
	UnityEngine.GameObject[] GetDynamicGraphicTargets();
}

public interface IDynamicGraphicHierarchyTarget
{
	// Methods
	UnityEngine.GameObject GetDynamicGraphicTarget();
}

public interface IGizmoResolver
{
	// Methods
	void Render<T>(T subject, UnityEngine.GameObject context = null);
}

public interface IMaterialPropertyBlockProvider
{
	// Methods
	UnityEngine.MaterialPropertyBlock GetMaterialPropertyBlock(int materialIndex);
}

public interface IRecordable
{
	// Properties
	RecordableParsingGroup ParsingGroup { get; }
}

public interface IRecordableResource
{
	// Properties
	bool ValidForRecording { get; }
}

public interface IRecordableTransform : IRecordable
{
	// Properties
	bool TrackTranformChangesForRecording { get; }
	TrackingExclusions TrackingExclusions { get; }
}

public interface IRecordableTransformWithExternalID : IRecordableTransform, IRecordable
{
	// Properties
	long ExternalID { get; }
}

public interface ISceneWarningSource
{
	// Methods
	void DrawSceneWarning();
}

public interface ISwitch
{
	// Properties
	bool IsOn { get; }
}

[System.Serializable]
public class ImportedCustomAttributeDataCollection
{
}

public class ImportedCustomAttributes : UnityEngine.MonoBehaviour
{
	// Fields
	public ImportedCustomAttributeDataCollection Data;
}

public enum OperationMethod
{
	Set = 0,
	Add = 1,
	Subtract = 2,
	Multiply = 3,
	Divide = 4
}

public enum RecordableParsingGroup
{
	Default = 0,
	Enemies = 1,
	Projectiles = 2,
	PlayerAbilities = 3
}

/// <summary>
/// All exclusions default to false when the struct is zero-initialised.
/// </summary>
[System.Serializable]
public struct TrackingExclusions
{
	// Fields
	public bool ExcludePosition;
	public bool ExcludeRotation;
	public bool ExcludeScale;
	public bool ExcludeActivation;
}

public interface TrailPathProvider
{
	// Properties
	float Duration { get; }

	// Methods
	UnityEngine.Vector3 GetPoint(ref UnityEngine.Matrix4x4 worldToLocal, float time);
	UnityEngine.Matrix4x4 GetWorldToLocal();
}

namespace Moon
{
	public class BitMaskAttribute : UnityEngine.PropertyAttribute
	{
		// Fields
		public System.Type propType;
	}

	/// <summary>
	/// Exact snaps to the goal, Interpolated moves by speed times deltaTime each step, and None
	/// leaves the value unchanged.
	/// </summary>
	public enum FollowMode
	{
		Exact = 0,
		Interpolated = 1,
		None = 2
	}

	/// <summary>
	/// Center keeps the targets' midpoint on that axis, while Min and Max replace it with the
	/// lowest or highest target coordinate.
	/// </summary>
	public enum FollowPositionModifier
	{
		Center = 0,
		Min = 1,
		Max = 2
	}

	/// <summary>
	/// Average is used in both 2D and 3D, while LinearRegression yields only a z rotation from the
	/// targets' x,y positions.
	/// </summary>
	public enum FollowRotationModifier
	{
		Average = 0,
		LinearRegression = 1
	}

	/// <summary>
	/// UberTransformFollow implements this to rebuild its target cache and axis mask.
	/// </summary>
	public interface IRefreshCache
	{
		// Methods
		void RefreshCache();
	}
}
