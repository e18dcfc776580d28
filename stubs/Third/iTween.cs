// Stand-in for the iTween engine asset: the called static methods and Hash keys. A tween is an iTween component on
// the target that waits its delay, then moves/scales/rotates/counts over its time with its ease each frame, calls
// onupdate by name (ValueTo passes the current value), and at the end calls oncomplete with oncompleteparams and
// removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInOutSine,
        easeOutExpo,
        linear,
        spring
    }

    private Hashtable _args;
    private string _type;
    private float _time;
    private float _delay;
    private float _elapsed;
    private EaseType _ease;
    private bool _running;
    private bool _stopped;
    private bool _local;
    private Vector3 _from;
    private Vector3 _to;
    private Vector3[] _path;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        // An odd trailing argument is dropped silently here, while iTween itself logs an error and
        // returns null when the count of arguments is odd.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void Init(GameObject target)
    {
        MoveBy(target, Vector3.zero, 0f);
    }

    /// <summary>Stops the tweens on target (not its children) without their callbacks.</summary>
    public static void Stop(GameObject target)
    {
        foreach (var component in target.GetComponents<Component>())
        {
            var tween = component as iTween;
            if (tween != null)
            {
                tween.Dispose();
            }
        }
    }

    public static float FloatUpdate(float current, float target, float speed)
    {
        return current + (target - current) * speed * Time.deltaTime;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move");
    }

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), "moveby");
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale");
    }

    /// <summary>Sets the given scale now and tweens back to the current one.</summary>
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        var tween = Launch(target, args, "scalefrom");
        tween._to = target.transform.localScale;
        target.transform.localScale = tween.Target(tween._to, "scale");
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        Launch(target, Hash("rotation", rotation, "time", time), "rotate");
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), "punchscale");
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value");
    }

    /// <summary>Adds the tween component; like iTween, int and double values become floats and keys lower case.</summary>
    private static iTween Launch(GameObject target, Hashtable args, string type)
    {
        var clean = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int)
            {
                value = (float)(int)value;
            }
            else if (value is double)
            {
                value = (float)(double)value;
            }
            clean[entry.Key.ToString().ToLower()] = value;
        }
        var tween = target.AddComponent<iTween>();
        tween._args = clean;
        tween._type = type;
        tween._time = clean.Contains("time") ? (float)clean["time"] : 1f;
        tween._delay = clean.Contains("delay") ? (float)clean["delay"] : 0f;
        // Only an EaseType value is taken here, so a string makes the cast throw, whereas iTween
        // also parses ease names given as strings.
        tween._ease = clean.Contains("easetype") ? (EaseType)clean["easetype"] : EaseType.easeOutExpo;
        tween._local = clean.Contains("islocal") && (bool)clean["islocal"];
        return tween;
    }

    private void Update()
    {
        if (_stopped)
        {
            return;
        }
        if (!_running)
        {
            // Time comes only from Time.deltaTime here and the ignoretimescale key is read
            // nowhere, whereas iTween honours that key and then advances by real time.
            _delay -= Time.deltaTime;
            if (_delay > 0f)
            {
                return;
            }
            Begin();
            if (_stopped)
            {
                return;
            }
        }
        _elapsed += Time.deltaTime;
        float percentage = _time > 0f ? Math.Min(_elapsed / _time, 1f) : 1f;
        Apply(percentage);
        Callback("onupdate");
        if (percentage >= 1f)
        {
            Dispose();
            Callback("oncomplete");
        }
    }

    /// <summary>Takes the start values when the delay is over; a running tween of the same kind on this object ends.</summary>
    private void Begin()
    {
        _running = true;
        if (_type != "value")
        {
            foreach (var component in GetComponents<Component>())
            {
                var other = component as iTween;
                if (other != null && other != this && other._running && !other._stopped && other._type == _type)
                {
                    other.Dispose();
                }
            }
        }
        var t = transform;
        switch (_type)
        {
            case "move":
                _from = _local ? t.localPosition : t.position;
                _to = Target(_from, "position");
                var path = _args["path"] as Vector3[];
                if (path != null)
                {
                    bool moveToPath = !_args.Contains("movetopath") || (bool)_args["movetopath"];
                    _path = new Vector3[path.Length + (moveToPath ? 1 : 0)];
                    if (moveToPath)
                    {
                        _path[0] = _from;
                    }
                    path.CopyTo(_path, moveToPath ? 1 : 0);
                }
                break;
            case "moveby":
                _from = t.position;
                _to = _from + (Vector3)_args["amount"];
                break;
            case "scale":
                _from = t.localScale;
                _to = Target(_from, "scale");
                break;
            case "scalefrom":
                _from = t.localScale;
                break;
            case "rotate":
                _from = _local ? t.localEulerAngles : t.eulerAngles;
                var to = Target(_from, "rotation");
                _to = new Vector3(_from.x + ShortAngle(_from.x, to.x), _from.y + ShortAngle(_from.y, to.y), _from.z + ShortAngle(_from.z, to.z));
                break;
            case "punchscale":
                _from = t.localScale;
                _to = (Vector3)_args["amount"];
                break;
        }
        Callback("onstart");
    }

    private Vector3 Target(Vector3 current, string key)
    {
        var v = _args.Contains(key) ? (Vector3)_args[key] : current;
        if (_args.Contains("x"))
        {
            v.x = (float)_args["x"];
        }
        if (_args.Contains("y"))
        {
            v.y = (float)_args["y"];
        }
        if (_args.Contains("z"))
        {
            v.z = (float)_args["z"];
        }
        return v;
    }

    private void Apply(float percentage)
    {
        float e = Ease(_ease, percentage);
        var t = transform;
        switch (_type)
        {
            case "move":
                var position = _path != null ? PathPoint(e) : Lerp(_from, _to, e);
                if (_local)
                {
                    t.localPosition = position;
                }
                else
                {
                    t.position = position;
                }
                break;
            case "moveby":
                t.position = Lerp(_from, _to, e);
                break;
            case "scale":
            case "scalefrom":
                t.localScale = Lerp(_from, _to, e);
                break;
            case "rotate":
                if (_local)
                {
                    t.localEulerAngles = Lerp(_from, _to, e);
                }
                else
                {
                    t.eulerAngles = Lerp(_from, _to, e);
                }
                break;
            case "punchscale":
                // The shake is a sine of two full periods fading linearly to zero, not iTween's
                // own punch curve, so the scales between start and end differ from iTween's.
                float punch = percentage >= 1f ? 0f : MathF.Sin(percentage * MathF.PI * 4f) * (1f - percentage);
                t.localScale = _from + _to * punch;
                break;
            case "value":
                _args["onupdateparams"] = Value(e);
                break;
        }
    }

    /// <summary>The ValueTo value between from and to: float, Vector2, Vector3 or Color.</summary>
    private object Value(float e)
    {
        object from = _args["from"];
        object to = _args["to"];
        if (from is Vector2)
        {
            Vector2 a = (Vector2)from, b = (Vector2)to;
            return new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
        }
        if (from is Vector3)
        {
            return Lerp((Vector3)from, (Vector3)to, e);
        }
        if (from is Color)
        {
            Color a = (Color)from, b = (Color)to;
            return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
        }
        float f = (float)from;
        return f + ((float)to - f) * e;
    }

    /// <summary>The point at fraction e of the path's length, along straight segments.</summary>
    private Vector3 PathPoint(float e)
    {
        // iTween runs a path as a curve through its points, but this stub goes along straight
        // segments between them, so positions between points differ from iTween's.
        float total = 0f;
        for (int i = 1; i < _path.Length; i++)
        {
            total += (_path[i] - _path[i - 1]).magnitude;
        }
        float left = e * total;
        for (int i = 1; i < _path.Length; i++)
        {
            float length = (_path[i] - _path[i - 1]).magnitude;
            if (left <= length && length > 0f)
            {
                return Lerp(_path[i - 1], _path[i], left / length);
            }
            left -= length;
        }
        return _path[_path.Length - 1];
    }

    /// <summary>Calls a callback: an Action&lt;object&gt;, or a method name sent to its target (default this object).</summary>
    private void Callback(string name)
    {
        if (!_args.Contains(name))
        {
            return;
        }
        object arg = _args[name + "params"];
        var action = _args[name] as Action<object>;
        if (action != null)
        {
            action(arg);
            return;
        }
        var target = _args[name + "target"] as GameObject;
        Engine.SendMessageTo(target != null ? target : gameObject, (string)_args[name], arg);
    }

    private void Dispose()
    {
        _stopped = true;
        _running = false;
        Destroy(this);
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float e)
    {
        return a + (b - a) * e;
    }

    private static float ShortAngle(float from, float to)
    {
        float d = ((to - from) % 360f + 360f) % 360f;
        return d > 180f ? d - 360f : d;
    }

    private static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return t * (2f - t);
            case EaseType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInOutSine:
                return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            case EaseType.spring:
                return (MathF.Sin(t * MathF.PI * (0.2f + 2.5f * t * t * t)) * MathF.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            default:
                return t;
        }
    }
}
