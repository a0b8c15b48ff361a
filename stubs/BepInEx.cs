// Stands in for BepInEx, and for the namespaces the mod only names in using directives.
using System;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
    }
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Drops its arguments; BepInEx keeps them as the plugin's GUID, name and version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
        }
    }
}
namespace UnityEngine.UIElements { class VisualElement { } }
namespace UnityEngine.UI { class Image { } }
namespace UnityEngine.Rendering.PostProcessing { class PostProcessVolume { } }
namespace UnityEngine.Experimental.Rendering { class GraphicsFormat { } }
namespace Unity.Mathematics { class math { } }
namespace TMPro { class TextMeshProUGUI { } }
namespace Cysharp.Threading.Tasks { class UniTask { } }
namespace BepInEx.Configuration { class ConfigFile { } }
namespace BepInEx.Bootstrap { class Chainloader { } }
