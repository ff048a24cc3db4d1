// Engine stand-in: UnityEngine.GUILayout and GUILayoutOption, written from their callers in src (OnGUI of GameSparksUnity).
namespace UnityEngine
{
    /// <summary>An option of an automatic-layout control (fixed width or height).</summary>
    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;

        internal GUILayoutOption(string kind, float value)
        {
            this.kind = kind;
            this.value = value;
        }
    }

    /// <summary>Immediate-mode GUI layout. The stand-in never calls OnGUI and draws nothing, so these do nothing.</summary>
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption("Width", width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption("Height", height);
        }
    }
}
