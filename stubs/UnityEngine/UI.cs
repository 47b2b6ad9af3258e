// Stand-in for the engine's (Unity's) UI: graphics, buttons and their events, input fields,
// scroll and layout components, and the mesh effects (Shadow, VertexHelper, UIVertex).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// This class is empty, while Unity's SceneManager loads and manages scenes.
    /// </summary>
    public static class SceneManager { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public class UnityEvent
    {
        /// <summary>Handlers set in the scene: copied with the object, as the engine serializes them.</summary>
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddListener(UnityAction call) { (listeners = listeners ?? new List<UnityAction>()).Add(call); }

        public void Invoke()
        {
            foreach (var p in persistentCalls.ToArray())
                if (p.target) Engine.Send((Component)p.target, p.methodName);
            if (listeners != null) foreach (var l in listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>
        /// This does nothing here; Unity marks the graphic's layout, vertices and material for
        /// rebuilding.
        /// </summary>
        public virtual void SetAllDirty() { }
    }

    public class MaskableGraphic : Graphic { }

    public class TextGenerator
    {
        public int fontSizeUsedForBestFit;
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize = 40;
        TextGenerator generator;

        /// <summary>No text is laid out here: best fit takes the font size, unless a caller sets it.</summary>
        public TextGenerator cachedTextGenerator
        {
            get { return generator ?? (generator = new TextGenerator { fontSizeUsedForBestFit = fontSize }); }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;

        public void SetNativeSize()
        {
            if (texture) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable { public string text = string.Empty; }

    public class ScrollRect : UIBehaviour { public float verticalNormalizedPosition = 1f; }

    public class LayoutElement : UIBehaviour { public float minHeight = -1f; }

    public class VerticalLayoutGroup : UIBehaviour { }

    public class ContentSizeFitter : UIBehaviour { }

    public class ToggleGroup : UIBehaviour { }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> stream = new List<UIVertex>();

        public VertexHelper() { }

        /// <summary>Takes the mesh's triangles as a stream of three vertices each.</summary>
        public VertexHelper(Mesh m)
        {
            foreach (int i in m.triangles)
                stream.Add(new UIVertex { position = m.vertices[i], color = i < m.colors.Length ? m.colors[i] : Color.white });
        }

        public void GetUIVertexStream(List<UIVertex> verts) { verts.Clear(); verts.AddRange(stream); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) { stream.AddRange(verts); }

        public void FillMesh(Mesh mesh)
        {
            mesh.vertices = new Vector3[stream.Count];
            mesh.colors = new Color[stream.Count];
            mesh.triangles = new int[stream.Count];
            for (int i = 0; i < stream.Count; i++)
            {
                mesh.vertices[i] = stream[i].position;
                mesh.colors[i] = stream[i].color;
                mesh.triangles[i] = i;
            }
        }

        public void Dispose() { }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(Mesh mesh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance = new Vector2(1, -1);

        /// <summary>
        /// In this stub it leaves the mesh unchanged, whereas Unity's Shadow adds offset shadow
        /// vertices to it.
        /// </summary>
        public override void ModifyMesh(Mesh mesh) { }

        /// <summary>Appends a copy of verts[start..end) and moves the originals in that range by (x, y) in the effect colour.</summary>
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                var v = verts[i];
                verts.Add(v);
                v.position = v.position + new Vector3(x, y, 0);
                v.color = color;
                verts[i] = v;
            }
        }
    }
}
