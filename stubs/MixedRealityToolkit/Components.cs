// Stand-in for the Mixed Reality Toolkit (Microsoft.MixedReality.Toolkit.*): the bounds, tooltip,
// outline, manipulation and hand-constraint components, holding what the scripts set on them.
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class BoundingBox : MonoBehaviour
    {
        /// <summary>
        /// These are plain stored properties; MRTK's BoundingBox updates its handles when such
        /// settings change, which never happens here.
        /// </summary>
        public GameObject Target { get; set; }
        public BoxCollider BoundsOverride { get; set; }
        public Material BoxMaterial { get; set; }
        public Material BoxGrabbedMaterial { get; set; }
        public Material WireframeMaterial { get; set; }
        public Material HandleMaterial { get; set; }
        public Material HandleGrabbedMaterial { get; set; }
        public float ScaleHandleSize { get; set; } = 0.016f;
        public float RotationHandleSize { get; set; } = 0.016f;
        public bool ShowScaleHandles { get; set; } = true;
        public bool ShowRotationHandleForX { get; set; } = true;
        public bool ShowRotationHandleForY { get; set; } = true;
        public bool ShowRotationHandleForZ { get; set; } = true;
    }

    public class ObjectManipulator : MonoBehaviour
    {
        public Transform HostTransform { get; set; }
    }

    public class ToolTip : MonoBehaviour
    {
        public string ToolTipText { get; set; }
    }

    public class ToolTipConnector : MonoBehaviour
    {
        public GameObject Target { get; set; }
    }
}

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    public class BoundsControl : MonoBehaviour
    {
        public BoxCollider BoundsOverride { get; set; }
        public BoxDisplayConfiguration BoxDisplayConfig { get; set; }
        public ScaleHandlesConfiguration ScaleHandlesConfig { get; set; }
        public RotationHandlesConfiguration RotationHandlesConfig { get; set; }
        public LinksConfiguration LinksConfig { get; set; }
        public ProximityEffectConfiguration HandleProximityEffectConfig { get; set; }

        /// <summary>
        /// These derive from UnityEngine.Object and hold nothing, whereas in MRTK they are
        /// ScriptableObject configuration assets.
        /// </summary>
        public class BoxDisplayConfiguration : Object { }
        public class ScaleHandlesConfiguration : Object { }
        public class RotationHandlesConfiguration : Object { }
        public class LinksConfiguration : Object { }
        public class ProximityEffectConfiguration : Object { }
    }
}

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class NearInteractionTouchableVolume : MonoBehaviour { }
}

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class MeshOutline : MonoBehaviour
    {
        public Material OutlineMaterial { get; set; }
        public float OutlineWidth { get; set; } = 0.01f;
    }

    public class MixedRealityLineRenderer : MonoBehaviour { }
}

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    /// <summary>The host raises the two events when a palm comes up and when the last hand is lost.</summary>
    public class HandConstraintPalmUp : MonoBehaviour
    {
        /// <summary>
        /// Nothing in this stub raises these events, while in MRTK the hand constraint solver
        /// raises them itself as hands are tracked.
        /// </summary>
        public UnityEvent OnFirstHandDetected = new UnityEvent();
        public UnityEvent OnLastHandLost = new UnityEvent();
    }
}

namespace Microsoft.MixedReality.Toolkit.Audio
{
    /// <summary>The namespace is named by the scripts' usings only.</summary>
    internal static class AudioNamespace { }
}
