// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): no Java runs; objects keep a readable account of what was done to them.
namespace UnityEngine {
    public class AndroidJavaObject {
        // e.g. "Intent action=ACTION_SEND type=text/plain EXTRA_TEXT=..."
        internal string description;

        public AndroidJavaObject(string className) {
            description = className.Substring(className.LastIndexOf('.') + 1);
        }

        // The game calls only startActivity this way.
        public void Call(string method, params object[] args) {
            Debug.Log("Android: startActivity " + args[0]);
        }

        // The game calls only the Intent setters this way; they return the intent itself.
        public T Call<T>(string method, params object[] args) {
            switch (method) {
                case "setAction":
                    description += " action=" + args[0];
                    break;
                case "setType":
                    description += " type=" + args[0];
                    break;
                case "putExtra":
                    description += " " + args[0] + "=" + args[1];
                    break;
            }
            return (T)(object)this;
        }

        public override string ToString() {
            return description;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) {
        }

        // A string constant is given as its own name, which reads better in the printed intent.
        public T GetStatic<T>(string field) {
            if (typeof(T) == typeof(string)) {
                return (T)(object)field;
            }
            return (T)(object)new AndroidJavaObject(field);
        }

        // The game calls only Intent.createChooser.
        public T CallStatic<T>(string method, params object[] args) {
            AndroidJavaObject chooser = new AndroidJavaObject("Chooser");
            chooser.description = args[0] + " (chooser: " + args[1] + ")";
            return (T)(object)chooser;
        }
    }
}
