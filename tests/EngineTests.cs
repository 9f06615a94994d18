using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's rules that the jobs rest on.
public class EngineTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test and disposes it afterwards, so every test runs
	/// between two resets.
	/// </summary>
	public EngineTests() { Host.Reset(); }
	public void Dispose() { Host.Reset(); }

	/// <summary>
	/// Sends console output to a StringWriter while action runs and returns the text. The finally
	/// block restores the previous writer even when action throws, so a failing call does not leave
	/// later output swallowed.
	/// </summary>
	static string Capture(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>
	/// Marked [Serializable] so that Instantiate treats an Info field as nested serialized data and
	/// copies it by value: the test asserts the copy's info is not the same object as the prefab's.
	/// </summary>
	[Serializable]
	public class Info { public string text; }

	// A row prefab's script, with the kinds of fields the project's prefabs hold.
	public class Row : MonoBehaviour
	{
		public int count;
		[SerializeField] string label;
		public List<string> names = new List<string>();
		public int[] sizes;
		public Info info;
		public Transform child;
		public GameObject outside;
		public Button button;
		public Action done;
		string cache = "fresh";
		public int Seen { get; private set; } = -1;
		public string Label { get { return label; } set { label = value; } }
		public string Cache { get { return cache; } set { cache = value; } }
		/// <summary>
		/// Records count at the moment Awake runs. The prefab sits under an inactive holder and
		/// never wakes, so its Seen stays -1. The active copy wakes with the copied count 3.
		/// </summary>
		void Awake() { Seen = count; }
	}

	[Fact]
	public void InstantiateCopiesAPrefab()
	{
		GameObject holder = new GameObject("Prefabs");
		// The inactive holder keeps Awake from running on the prefab. The copy is made without a
		// parent and is still active in the hierarchy.
		holder.SetActive(false);
		GameObject prefab = new GameObject("Row");
		prefab.transform.SetParent(holder.transform, false);
		Row row = prefab.AddComponent<Row>();
		GameObject label = new GameObject("Label");
		label.transform.SetParent(prefab.transform, false);
		Button button = label.AddComponent<Button>();
		label.AddComponent<Text>().text = "Hello";
		GameObject hidden = new GameObject("Hidden");
		hidden.transform.SetParent(prefab.transform, false);
		hidden.SetActive(false);
		int clicks = 0;
		// The listener is added at runtime on the original button only. Invoking the copied
		// button's onClick leaves clicks at 0.
		button.onClick.AddListener(() => clicks++);
		row.count = 3;
		row.Label = "x";
		row.names.Add("a");
		row.sizes = new[] { 1, 2 };
		row.info = new Info { text = "t" };
		row.child = label.transform;
		row.outside = holder;
		row.button = button;
		row.done = () => { };
		row.Cache = "used";

		GameObject copy = UnityEngine.Object.Instantiate(prefab);
		Row r = copy.GetComponent<Row>();

		Assert.Equal("Row(Clone)", copy.name);
		Assert.True(copy.activeInHierarchy);
		Assert.False(copy.transform.Find("Hidden").gameObject.activeSelf);
		Assert.Equal(-1, row.Seen);
		Assert.Equal(3, r.Seen);
		Assert.Equal("x", r.Label);
		// cache is neither public nor serialized, so the copy keeps its field initializer "fresh"
		// rather than "used".
		Assert.Equal("fresh", r.Cache);
		Assert.Null(r.done);
		Assert.Equal(new[] { "a" }, r.names);
		Assert.NotSame(row.names, r.names);
		Assert.Equal(new[] { 1, 2 }, r.sizes);
		Assert.NotSame(row.sizes, r.sizes);
		Assert.Equal("t", r.info.text);
		Assert.NotSame(row.info, r.info);
		Transform copiedLabel = copy.transform.Find("Label");
		// child pointed at the prefab's own Label, so on the copy it points at the copy's Label.
		// outside points at the holder, which was not copied, so it is kept as is.
		Assert.Same(copiedLabel, r.child);
		Assert.Same(copiedLabel.GetComponent<Button>(), r.button);
		Assert.Same(holder, r.outside);
		Assert.Equal("Hello", copiedLabel.GetComponent<Text>().text);
		r.button.onClick.Invoke();
		Assert.Equal(0, clicks);
		button.onClick.Invoke();
		Assert.Equal(1, clicks);
	}

	public class Receiver : MonoBehaviour
	{
		public List<string> log = new List<string>();
		void Ping() { log.Add("ping"); }
		protected void Take(string s) { log.Add("take " + s); }
		IEnumerator Later(string s)
		{
			log.Add("start " + s);
			yield return null;
			log.Add("end " + s);
		}
	}

	public class Listener : MonoBehaviour
	{
		public List<string> log = new List<string>();
		public void Take(string s) { log.Add("listener " + s); }
	}

	[Fact]
	public void SendMessageCallsEveryReceiver()
	{
		GameObject go = new GameObject("Receiver");
		Receiver r = go.AddComponent<Receiver>();
		Listener l = go.AddComponent<Listener>();
		string quiet = Capture(() =>
		{
			// SendMessage calls the matching method on every component, whether private, protected
			// or public. "Take" reaches both Receiver and Listener. "Later" returns an
			// IEnumerator, runs as a coroutine and stops at its first yield.
			go.SendMessage("Ping");
			go.SendMessage("Take", "x");
			go.SendMessage("Later", "y");
			go.SendMessage("Missing", "z", SendMessageOptions.DontRequireReceiver);
		});
		Assert.Equal("", quiet);
		Assert.Equal(new[] { "ping", "take x", "start y" }, r.log);
		Assert.Equal(new[] { "listener x" }, l.log);
		Host.Frame();
		Assert.Equal("end y", r.log[r.log.Count - 1]);
		// Without DontRequireReceiver, a message that no component handles prints this line to the
		// console.
		Assert.Contains("SendMessage Missing has no receiver!", Capture(() => go.SendMessage("Missing", "z")));
	}

	/// <summary>
	/// An AsyncOperation whose completion the test sets by hand, to hold a coroutine at `yield
	/// return op`.
	/// </summary>
	public class Pending : AsyncOperation
	{
		public bool done;
		public override bool isDone { get { return done; } }
	}

	public class Stepper : MonoBehaviour
	{
		public List<string> log = new List<string>();
		public Pending op = new Pending();
		/// <summary>
		/// Covers each yield kind the project uses: null, WaitForEndOfFrame, an AsyncOperation, and
		/// a nested coroutine.
		/// </summary>
		IEnumerator Run()
		{
			log.Add("a");
			yield return null;
			log.Add("b");
			yield return new WaitForEndOfFrame();
			log.Add("c");
			yield return op;
			log.Add("d");
			// The nested coroutine logs "e" as soon as it is started. Run then waits for Inner to
			// finish, so "f" comes one frame after "d" and "e".
			yield return StartCoroutine(Inner());
			log.Add("f");
		}
		IEnumerator Inner()
		{
			log.Add("e");
			yield return null;
		}
	}

	[Fact]
	public void CoroutinesStepOncePerFrame()
	{
		Stepper s = new GameObject("Stepper").AddComponent<Stepper>();
		s.StartCoroutine("Run");
		Assert.Equal("a", string.Join("", s.log));
		Host.Frame();
		Assert.Equal("ab", string.Join("", s.log));
		// By the third frame after "b", only "c" has been added, because Run waits while op
		// reports not done.
		Host.Frame();
		Host.Frame();
		Host.Frame();
		Assert.Equal("abc", string.Join("", s.log));
		// Once done is set, the next frame resumes Run: it logs "d" and starts Inner.
		s.op.done = true;
		Host.Frame();
		Assert.Equal("abcde", string.Join("", s.log));
		Host.Frame();
		Assert.Equal("abcdef", string.Join("", s.log));

		// A web request's operation is done when SendWebRequest returns: the next frame goes on.
		string file = Path.GetTempFileName();
		try
		{
			List<string> log = new List<string>();
			s.StartCoroutine(Fetch(file, log));
			Assert.Empty(log);
			Host.Frame();
			Assert.Equal(new[] { "done" }, log);
		}
		finally { File.Delete(file); }
	}

	static IEnumerator Fetch(string file, List<string> log)
	{
		UnityWebRequest web = UnityWebRequest.Get("file:///" + file);
		yield return web.SendWebRequest();
		log.Add(web.isDone ? "done" : "not done");
	}

	/// <summary>
	/// events is static, so it collects Awake and OnDestroy from every instance across scene
	/// changes. The test clears it first, since static state outlives Host.Reset.
	/// </summary>
	public class Probe : MonoBehaviour
	{
		public static List<string> events = new List<string>();
		public string label;
		void Awake() { events.Add("awake " + label); }
		void OnDestroy() { events.Add("destroy " + label); }
	}

	[Fact]
	public void LoadSceneTakesEffectNextFrame()
	{
		Probe.events.Clear();
		// Each scene index is tied to a builder delegate that creates that scene's objects.
		Host.RegisterScene(0, () => new GameObject("A").AddComponent<Probe>().label = "a");
		Host.RegisterScene(1, () => new GameObject("B").AddComponent<Probe>().label = "b");
		// LoadScene only queues the load, and the scene's objects exist only after the following
		// frame.
		SceneManager.LoadScene(0);
		Host.Frame();
		GameObject a = GameObject.Find("A");
		Assert.Equal(new[] { "awake a" }, Probe.events);

		SceneManager.LoadScene(1);
		// Until the next frame the old scene's objects stay alive and the new scene's objects
		// don't exist yet. After that frame, the old scene's OnDestroy runs before the new scene's
		// Awake.
		Assert.True(a != null);
		Assert.Null(GameObject.Find("B"));
		Host.Frame();
		// `a` still holds a reference, but Unity's overloaded == reports a destroyed object as
		// equal to null.
		Assert.True(a == null);
		Assert.Null(GameObject.Find("A"));
		Assert.NotNull(GameObject.Find("B"));
		Assert.Equal(new[] { "awake a", "destroy a", "awake b" }, Probe.events);
	}

	[Fact]
	public void PlayerPrefsSurviveARestart()
	{
		// PlayerPrefs chooses its file from HOME, so HOME is saved here and restored in finally,
		// and the temp folders are deleted.
		string saved = Environment.GetEnvironmentVariable("HOME");
		string first = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
		string second = first + "-other";
		try
		{
			Environment.SetEnvironmentVariable("HOME", first);
			// A value with a colon, space, tab and backslash must come back unchanged. A null
			// string is stored as a present key whose value is "".
			PlayerPrefs.SetString("Server", "http://127.0.0.1:1 a\tb\\n");
			PlayerPrefs.SetString("Company", null);
			PlayerPrefs.SetInt("ColliderSettings", 1);
			PlayerPrefs.SetFloat("Zoom", 0.1f);
			PlayerPrefs.SetString("Gone", "x");
			PlayerPrefs.DeleteKey("Gone");
			PlayerPrefs.Save();
			Assert.True(File.Exists(Path.Combine(first, ".config", "unity3d", "playerprefs.txt")));

			// Under a new HOME none of the keys exist, so GetInt returns the given default 7.
			// Switching back reads the saved file again.
			Environment.SetEnvironmentVariable("HOME", second);
			Assert.False(PlayerPrefs.HasKey("Server"));
			Assert.Equal(7, PlayerPrefs.GetInt("ColliderSettings", 7));

			Environment.SetEnvironmentVariable("HOME", first);
			Assert.Equal("http://127.0.0.1:1 a\tb\\n", PlayerPrefs.GetString("Server", ""));
			Assert.True(PlayerPrefs.HasKey("Company"));
			Assert.Equal("", PlayerPrefs.GetString("Company", "Demo"));
			Assert.Equal(1, PlayerPrefs.GetInt("ColliderSettings", 0));
			Assert.Equal(0.1f, PlayerPrefs.GetFloat("Zoom", 0f));
			Assert.False(PlayerPrefs.HasKey("Gone"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("HOME", saved);
			foreach (string dir in new[] { first, second })
				if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	}

	static UnityWebRequest Send(UnityWebRequest web)
	{
		web.SendWebRequest();
		Assert.True(web.isDone);
		return web;
	}

	[Fact]
	public void WebRequestsReadFilesAndHttp()
	{
		// A file URL as the code makes it: "file:///" + an absolute path, spaces left as they are.
		string dir = Path.Combine(Path.GetTempPath(), "web request " + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		try
		{
			string file = Path.Combine(dir, "menu.xml");
			File.WriteAllText(file, "<Menu/>");
			UnityWebRequest local = Send(UnityWebRequest.Get("file:///" + file));
			Assert.Null(local.error);
			Assert.Equal("<Menu/>", local.downloadHandler.text);
			// A missing local file is reported as a network error with a message, not as an HTTP
			// error.
			UnityWebRequest none = Send(UnityWebRequest.Get("file:///" + Path.Combine(dir, "none.xml")));
			Assert.True(none.isNetworkError);
			Assert.False(string.IsNullOrEmpty(none.error));
		}
		finally { Directory.Delete(dir, true); }

		using (CatalogServer server = new CatalogServer())
		{
			string png = "/company/demo/GearUnit/GearUnit.png";
			UnityWebRequest image = Send(UnityWebRequest.Get(server.Url + png));
			Assert.Null(image.error);
			Assert.Equal(File.ReadAllBytes(server.Folder + png), image.downloadHandler.data);
			Assert.Equal(server.Url + png, image.url);

			UnityWebRequest missing = Send(UnityWebRequest.Get(server.Url + "/company/demo/none.png"));
			// An HTTP 404 sets error to the status line and isHttpError, not isNetworkError.
			Assert.Equal("HTTP/1.1 404 Not Found", missing.error);
			Assert.True(missing.isHttpError);
			Assert.False(missing.isNetworkError);

			// A url-encoded form, as the cart posts its order.
			WWWForm form = new WWWForm();
			// The subject holds +, @, &, = and a non-ASCII letter, which must survive
			// url-encoding. The int field arrives as the string "2", and the server keeps the
			// field named "quantity[]" as an array.
			form.AddField("subject", "Order from a+b c@d.example & ü=1");
			form.AddField("quantity[]", 2);
			UnityWebRequest post = Send(UnityWebRequest.Post(server.Url + "/Unity/order.php", form));
			Assert.Null(post.error);
			JsonNode order = JsonNode.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(server.Folder, "orders"))[0]));
			Assert.Equal("Order from a+b c@d.example & ü=1", (string)order["subject"]);
			Assert.Equal("2", (string)order["quantity[]"][0]);
		}

		// Nothing listens on port 1, so the refused connection becomes a network error, not an
		// HTTP error.
		UnityWebRequest refused = Send(UnityWebRequest.Get("http://127.0.0.1:1/Unity/sppme.php"));
		Assert.True(refused.isNetworkError);
		Assert.False(refused.isHttpError);
		Assert.False(string.IsNullOrEmpty(refused.error));
	}

	/// <summary>
	/// Builds an axis-aligned box centred on the origin. Bits 0, 1 and 2 of a vertex index select
	/// +x, +y and +z: for example i = 5 (binary 101) gives (+h.x, -h.y, +h.z). Two triangles cover
	/// each of the six faces.
	/// </summary>
	static Mesh Box(Vector3 size)
	{
		Mesh mesh = new Mesh();
		Vector3 h = size * 0.5f;
		Vector3[] v = new Vector3[8];
		for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z);
		mesh.vertices = v;
		// outward faces: clockwise seen from outside, as Unity draws front faces
		mesh.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
		return mesh;
	}

	static GameObject Part(string name, Mesh mesh, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<MeshCollider>();
		return go;
	}

	[Fact]
	public void BoundsFollowMeshAndTransform()
	{
		Mesh mesh = Box(new Vector3(1f, 2f, 4f));
		Assert.Equal(new Vector3(0.5f, 1f, 2f), mesh.bounds.extents);

		GameObject root = new GameObject("Model");
		root.transform.position = new Vector3(10f, 0f, 0f);
		root.transform.localScale = new Vector3(2f, 2f, 2f);
		// Traced: the local size (1,2,4), turned 90° about y, swaps x and z to give (4,2,1).
		// Scaling by 2 gives (8,4,2). The centre is local x 1 × 2 + root x 10 = 12.
		GameObject part = Part("Part", mesh, root.transform);
		part.transform.localPosition = new Vector3(1f, 0f, 0f);
		part.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		Bounds world = part.GetComponent<Renderer>().bounds;
		Assert.True(world.center == new Vector3(12f, 0f, 0f), world.ToString());
		Assert.True(world.size == new Vector3(8f, 4f, 2f), world.ToString());

		// As the code sums a model: min then max on an empty box, then Encapsulate.
		Bounds sum = new Bounds();
		// Setting min then max on a zero Bounds gives centre (2,1.5,3) and size (2,1,4).
		// Encapsulate then lowers min.x to -1 and raises max.y to 4.
		sum.min = new Vector3(1f, 1f, 1f);
		sum.max = new Vector3(3f, 2f, 5f);
		Assert.True(sum.center == new Vector3(2f, 1.5f, 3f) && sum.size == new Vector3(2f, 1f, 4f), sum.ToString());
		sum.Encapsulate(new Vector3(-1f, 4f, 3f));
		Assert.True(sum.min == new Vector3(-1f, 1f, 1f) && sum.max == new Vector3(3f, 4f, 5f), sum.ToString());

		float distance;
		// The ray starts at z = -7 and goes along +z. It enters at min.z = 1, a distance of 8.
		// Pointed the other way, or starting at x = 5 (outside -1..3), it misses.
		Assert.True(sum.IntersectRay(new Ray(new Vector3(0f, 2f, -7f), Vector3.forward), out distance));
		Assert.Equal(8f, distance, 4);
		Assert.False(sum.IntersectRay(new Ray(new Vector3(0f, 2f, -7f), -Vector3.forward), out distance));
		Assert.False(sum.IntersectRay(new Ray(new Vector3(5f, 2f, -7f), Vector3.forward), out distance));
	}

	[Fact]
	public void RaycastHitsTheNearestActiveMeshCollider()
	{
		GameObject cam = new GameObject("Main Camera");
		// Camera.main finds the camera by the MainCamera tag.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 0f, -10f);
		Mesh mesh = Box(Vector3.one);
		GameObject model = new GameObject("Model");
		GameObject near = Part("Near", mesh, model.transform);
		GameObject far = Part("Far", mesh, model.transform);
		far.transform.localPosition = new Vector3(0f, 0f, 3f);

		// From z = -10 at the screen centre the ray meets Near's front face at z = -0.5, 9.5 away.
		// A maximum distance of 5 therefore misses.
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
		RaycastHit hit;
		Assert.True(Physics.Raycast(ray, out hit));
		Assert.Same(near.transform, hit.transform);
		Assert.True(hit.point == new Vector3(0f, 0f, -0.5f), hit.point.ToString());
		Assert.False(Physics.Raycast(ray, out hit, 5f));

		// With Near inactive, the ray hits Far's front face at z = 3 - 0.5 = 2.5, which lies
		// within 100.
		near.SetActive(false);
		Assert.True(Physics.Raycast(ray, out hit, 100f));
		Assert.Same(far.transform, hit.transform);
		Assert.True(hit.point == new Vector3(0f, 0f, 2.5f), hit.point.ToString());

		Assert.False(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(0f, 0f, 0f)), out hit));
		// Deactivating the parent disables the colliders of both children.
		model.SetActive(false);
		Assert.False(Physics.Raycast(ray, out hit));
	}
}
