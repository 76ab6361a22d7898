// Stands in for the Unity engine, which hosts the game's scripts and can't run here: only the members the
// project calls. The hierarchy (parenting, sibling order, copying, finding) is done for real; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		public static implicit operator bool(Object o){
			return o != null;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation){
			// Position and rotation are ignored and original must be a GameObject, unlike Unity,
			// which places the copy and clones any Object.
			return ((GameObject)original).Copy(original.name + "(Clone)");
		}

		public static void Destroy(Object o){
			if(o is GameObject){
				((GameObject)o).transform.SetParent(null);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		// Unity sends Start and the like to every script on the object by the method's name.
		public void SendMessage(string methodName){
			foreach(Component component in gameObject.components){
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null){
					method.Invoke(component, null);
				}
			}
		}

		internal Component Copy(){
			return (Component)MemberwiseClone();
		}
	}

	public class MonoBehaviour : Component {
	}

	public class GameObject : Object {
		static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf = true;

		public GameObject(string name = "New Game Object"){
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			return (T)components.Find(c => c is T);
		}

		public void SetActive(bool value){
			activeSelf = value;
		}

		// The newest object of that name: a host that lays out a new scene finds its own.
		public static GameObject Find(string name){
			return scene.FindLast(o => o.name == name);
		}

		internal GameObject Copy(string copyName){
			GameObject copy = new GameObject(copyName);
			foreach(Component component in components){
				if(!(component is Transform)){
					Component clone = component.Copy();
					clone.gameObject = copy;
					copy.components.Add(clone);
				}
			}
			foreach(Transform child in transform){
				child.gameObject.Copy(child.name).transform.SetParent(copy.transform);
			}
			return copy;
		}
	}

	public class Transform : Component, IEnumerable {
		List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public Vector3 position;
		public Quaternion rotation;
		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index){
			return children[index];
		}

		public int GetSiblingIndex(){
			return parent.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index){
			parent.children.Remove(this);
			parent.children.Insert(System.Math.Min(index, parent.children.Count), this);
		}

		public void SetParent(Transform newParent){
			if(parent != null){
				parent.children.Remove(this);
			}
			parent = newParent;
			if(newParent != null){
				newParent.children.Add(this);
			}
		}

		public Transform FindChild(string childName){
			// Only a direct child with that exact name matches, unlike Unity, which also takes a
			// path such as "a/b".
			return children.Find(c => c.name == childName);
		}

		// By index, as Unity's own enumerator: a loop that moves children does not throw.
		public IEnumerator GetEnumerator(){
			for(int i = 0; i < childCount; i++){
				yield return GetChild(i);
			}
		}
	}

	public struct Vector3 {
	}

	public struct Quaternion {
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1){
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }
	}

	public class Sprite : Object {
	}

	public static class Resources {
		// What the host put in the project's Resources folder, by path.
		public static Dictionary<string, Object> Assets = new Dictionary<string, Object>();

		public static Object Load(string path){
			// An unknown path throws KeyNotFoundException here, where Unity returns null.
			return Assets[path];
		}
	}

	public static class Debug {
		public static void Log(object message){
			System.Console.WriteLine(message);
		}
	}
}

namespace UnityEngine.UI {
	public class Image : MonoBehaviour {
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Color color = Color.white;
		public Type type;
	}

	public class LayoutElement : MonoBehaviour {
		public float preferredWidth;
	}

	public class Slider : MonoBehaviour {
		public float maxValue;
		public float value;
	}
}
