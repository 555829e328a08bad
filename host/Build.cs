// What the scene builders make objects with: a named object under a parent, holding the components a scene would.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    static class Build
    {
        public static GameObject node (string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
        {
            GameObject go = new GameObject (name);
            if (parent != null)
                go.transform.SetParent (parent.transform);
            go.transform.localPosition = new Vector3 (x, y, z);
            return go;
        }

        // A UI element: its transform is a RectTransform.
        public static GameObject ui (string name, GameObject parent)
        {
            GameObject go = node (name, parent);
            go.AddComponent<RectTransform> ();
            return go;
        }

        public static LocalizedText text (string name, GameObject parent, string key)
        {
            LocalizedText text = ui (name, parent).AddComponent<LocalizedText> ();
            text.localization_key = key;
            return text;
        }

        public static Text plainText (string name, GameObject parent)
        {
            return ui (name, parent).AddComponent<Text> ();
        }

        public static Image image (string name, GameObject parent)
        {
            return ui (name, parent).AddComponent<Image> ();
        }

        public static Button button (string name, GameObject parent, params UnityAction[] on_click)
        {
            Button button = ui (name, parent).AddComponent<Button> ();
            foreach (UnityAction call in on_click)
                button.onClick.AddListener (call);
            return button;
        }

        public static Animator animator (string name, GameObject parent)
        {
            return ui (name, parent).AddComponent<Animator> ();
        }

        // A panel driven by an Animator through the messenger that UI buttons call; starts with its bool set.
        public static ProtoButtonMessenger messenger (string name, GameObject parent, string parameter, bool value)
        {
            GameObject go = ui (name, parent);
            go.AddComponent<Animator> ().SetBool (parameter, value);
            return go.AddComponent<ProtoButtonMessenger> ();
        }

        // A popup: an Animator whose "on" shows it; hidden at first.
        public static Animator popup (string name, GameObject parent)
        {
            Animator animator = Build.animator (name, parent);
            animator.SetBool ("on", false);
            return animator;
        }

        public static Toggle toggle (string name, GameObject parent, UnityAction<bool> on_change)
        {
            Toggle toggle = ui (name, parent).AddComponent<Toggle> ();
            toggle.onValueChanged.AddListener (on_change);
            return toggle;
        }
    }
}
