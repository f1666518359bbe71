// Stand-in for the iTween tween plugin: RotateTo and ValueTo, run by an iTween component added to the target
// that advances each frame with the plugin's default easing (easeOutExpo) and lands exactly on the end value.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Rotate, Value }

	Kind kind;
	float duration, elapsed;
	float fromY, toY;
	Vector2 from, to;
	GameObject updateTarget;
	string updateMethod;

	/// <summary>Pairs of key, value into a Hashtable.</summary>
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Stops and removes every tween on the object.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	/// <summary>Turns the object's world y euler angle (degrees) to "y" over "time" seconds by the shorter way.
	/// looptype "none" is the only kind; islocal false the only way (the game stops the old tween first).</summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		iTween tween = Create(target, Kind.Rotate, args);
		tween.fromY = target.transform.eulerAngles.y;
		float delta = ((System.Convert.ToSingle(args["y"]) - tween.fromY) % 360f + 540f) % 360f - 180f;
		tween.toY = tween.fromY + delta;
	}

	/// <summary>Each frame sends "onupdate" to "onupdatetarget" with the Vector2 between "from" and "to"; the
	/// last frame sends "to".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = Create(target, Kind.Value, args);
		tween.from = (Vector2)args["from"];
		tween.to = (Vector2)args["to"];
		tween.updateTarget = (GameObject)args["onupdatetarget"];
		tween.updateMethod = (string)args["onupdate"];
	}

	static iTween Create(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.duration = System.Convert.ToSingle(args["time"]);
		return tween;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		bool done = elapsed >= duration;
		float t = done ? 1f : 1f - Mathf.Pow(2f, -10f * elapsed / duration);
		if (kind == Kind.Rotate)
		{
			Vector3 e = transform.eulerAngles;
			e.y = fromY + (toY - fromY) * t;
			transform.eulerAngles = e;
		}
		else
		{
			updateTarget.SendMessage(updateMethod, new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t));
		}
		if (done)
		{
			enabled = false;
			Destroy(this);
		}
	}
}
