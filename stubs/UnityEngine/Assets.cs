// Stand-in for the Unity engine's asset classes (materials, sprites, text assets, animator controllers, state machine
// behaviours): only the members the game calls. A sprite or a material has no art.
namespace UnityEngine
{
    public class Material : Object { }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset (string text) { this.text = text; }

        public string text { get; }
    }

    public class RuntimeAnimatorController : Object { }

    public class ScriptableObject : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
