// The start: Unity's player stand-in. It lists the root scripts of each scene, builds the first scene,
// runs frames, acts on taps ("Type.Member args" or "Type[i].Member args") and prints the screen (the
// renderer's stand-in: every active label's path and text, every active sprite's name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    public class GameRunner
    {
        static readonly Assembly game = typeof(GameManager).Assembly;

        /// <summary>Ends any running game and builds the first scene with a fresh engine and game state.</summary>
        public GameRunner(string persistentDataPath = null, RuntimePlatform? platform = null, string projectRoot = null)
        {
            Engine.Reset(game);
            if (projectRoot != null) Engine.ProjectRoot = projectRoot;
            if (persistentDataPath != null) Engine.PersistentDataPath = persistentDataPath;
            if (platform != null) Engine.Platform = platform.Value;
            Engine.RegisterScene("FirstScene", typeof(GameManager));
            Engine.RegisterScene("InitialUIScene", typeof(InitialUI));
            Engine.RegisterScene("GameUIScene", typeof(UISystem), typeof(CellPhoneOutLog), typeof(IAPManager));
            Engine.LoadScene("FirstScene");
        }

        public void Frame() { Engine.Frame(); }

        /// <summary>Runs frames (real time passes for the network and the worker threads) until the
        /// condition holds; false after the timeout.</summary>
        public bool RunUntil(Func<bool> condition, double seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Engine.Frame();
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>True when the game waits for the player: the login page listed the servers, the game
        /// shows a page, or a dialog is open; nothing is loading and no request is pending.</summary>
        public bool Settled()
        {
            if (Engine.SceneObjects().Any(g => g.activeInHierarchy && g.GetComponent<DialogUI>() != null)) return true;
            if (GameManager.Instance == null || NetworkWaitingMask.IsShowing) return false;
            switch (GameManager.GameState)
            {
                case GameManager.State.Login: return GameManager.Instance.ServerListReceived;
                case GameManager.State.EnterGame: return UISystem.CurrentPage != null;
                default: return false;
            }
        }

        public void Tap(string line)
        {
            var tokens = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            if (tokens[0] == "drag")
            {
                Drag(tokens);
                return;
            }
            var target = Regex.Match(tokens[0], @"^(\w+)(?:\[(\d+)\])?\.(\w+)$");
            if (!target.Success) throw new ArgumentException("A tap is Type.Member or Type[i].Member: " + tokens[0]);
            // A game script, else an NGUI widget (a UIButton the game wired at run time)
            var type = game.GetTypes().FirstOrDefault(t => t.Name == target.Groups[1].Value)
                ?? typeof(UIButton).Assembly.GetTypes().FirstOrDefault(t => t.Name == target.Groups[1].Value && typeof(MonoBehaviour).IsAssignableFrom(t))
                ?? throw new ArgumentException("No script " + target.Groups[1].Value);
            string member = target.Groups[3].Value;
            var args = tokens.Skip(1).ToArray();
            // Only what the game's scripts and the NGUI widgets declare, never the engine's own members
            Func<MemberInfo, bool> tappable = m => m.DeclaringType.Assembly == game
                || m.DeclaringType.Assembly == typeof(UIButton).Assembly && m.DeclaringType.Namespace == null;

            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == member && tappable(m) && m.GetParameters().Length >= args.Length && m.GetParameters().Count(p => !p.IsOptional) <= args.Length)
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            Func<bool, object> instance = isStatic => isStatic ? null : Instance(type, target.Groups[2].Success ? int.Parse(target.Groups[2].Value) : 0);
            if (method != null)
            {
                var parameters = method.GetParameters();
                var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                method.Invoke(instance(method.IsStatic), values);
                return;
            }
            var field = type.GetField(member, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            var property = type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (field != null && !tappable(field)) field = null;
            if (property != null && !tappable(property)) property = null;
            var valueType = field?.FieldType ?? property?.PropertyType ?? throw new ArgumentException("No member " + member + " on " + type.Name);
            var owner = instance(field != null ? field.IsStatic : property.GetMethod.IsStatic);
            string text = string.Join(" ", args);
            if (valueType == typeof(UIInput) || valueType == typeof(UIToggle) || valueType == typeof(UISlider))
            {
                var widget = field != null ? field.GetValue(owner) : property.GetValue(owner);
                var valueProperty = valueType.GetProperty("value");
                valueProperty.SetValue(widget, Convert(text, valueProperty.PropertyType));
            }
            else if (field != null) field.SetValue(owner, Convert(text, valueType));
            else property.SetValue(owner, Convert(text, valueType));
        }

        /// <summary>"drag Type.field dx [dy]" (or Type[i].field): a finger drags the scroll view held by the
        /// script's field by dx, dy, as NGUI passes a drag on: press, one move by the touch's delta, release.</summary>
        void Drag(string[] tokens)
        {
            var target = Regex.Match(tokens.Length > 2 ? tokens[1] : "", @"^(\w+)(?:\[(\d+)\])?\.(\w+)$");
            if (!target.Success) throw new ArgumentException("A drag is: drag Type.field dx [dy]");
            var type = game.GetTypes().FirstOrDefault(t => t.Name == target.Groups[1].Value) ?? throw new ArgumentException("No script " + target.Groups[1].Value);
            var field = type.GetField(target.Groups[3].Value) ?? throw new ArgumentException("No field " + target.Groups[3].Value + " on " + type.Name);
            var view = (UIScrollView)field.GetValue(Instance(type, target.Groups[2].Success ? int.Parse(target.Groups[2].Value) : 0));
            var delta = new Vector2((float)Convert(tokens[2], typeof(float)), tokens.Length > 3 ? (float)Convert(tokens[3], typeof(float)) : 0f);
            UICamera.currentTouch.delta = delta;
            UICamera.currentTouch.totalDelta = delta;
            view.Press(true);
            view.Drag();
            view.Press(false);
        }

        static object Instance(Type type, int index)
        {
            var all = Engine.SceneObjects().SelectMany(g => g.GetComponents<Component>()).Where(type.IsInstanceOfType).ToList();
            var active = all.Where(c => c.gameObject.activeInHierarchy).ToList();
            var pool = active.Count > 0 ? active : all;
            if (index >= pool.Count) throw new ArgumentException("No " + type.Name + "[" + index + "] in the scene");
            return pool[index];
        }

        static object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Every active label's path and text, and every active sprite's name.</summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy))
            {
                foreach (var label in go.GetComponents<UILabel>().Where(l => l.enabled)) screen.AppendLine(PathOf(go) + ": " + label.text);
                foreach (var sprite in go.GetComponents<UISprite>().Where(s => s.enabled)) screen.AppendLine(PathOf(go) + " [" + sprite.spriteName + "]");
            }
            return screen.ToString();
        }

        static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }
    }
}
