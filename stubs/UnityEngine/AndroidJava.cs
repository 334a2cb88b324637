// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): no Java runs; objects keep a readable account of what was done to them.
namespace UnityEngine {
    public class AndroidJavaObject {
        // e.g. "Intent action=ACTION_SEND type=text/plain EXTRA_TEXT=..."
        internal string description;

        public AndroidJavaObject(string className, params object[] args) {
            description = className.Substring(className.LastIndexOf('.') + 1);
            foreach (object arg in args) {
                description += " " + arg;
            }
        }

        public void Call(string method, params object[] args) {
            if (method == "startActivity") {
                Debug.Log("Android: startActivity " + args[0]);
            } else {
                Record(method, args);
            }
        }

        public T Call<T>(string method, params object[] args) {
            Record(method, args);
            // Java's Intent setters return the intent itself.
            if (this is T self) {
                return self;
            }
            return default(T);
        }

        private void Record(string method, object[] args) {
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
                default:
                    description += " " + method + "(" + string.Join(", ", args) + ")";
                    break;
            }
        }

        public override string ToString() {
            return description;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) {
        }

        public T GetStatic<T>(string field) {
            // A string constant is given as its own name, which reads better in the printed intent.
            if (typeof(T) == typeof(string)) {
                return (T)(object)field;
            }
            if (typeof(T) == typeof(AndroidJavaObject)) {
                return (T)(object)new AndroidJavaObject(field);
            }
            return default(T);
        }

        public T CallStatic<T>(string method, params object[] args) {
            if (method == "createChooser" && typeof(T) == typeof(AndroidJavaObject)) {
                AndroidJavaObject chooser = new AndroidJavaObject("Chooser");
                chooser.description = args[0] + " (chooser: " + args[1] + ")";
                return (T)(object)chooser;
            }
            return default(T);
        }
    }
}
