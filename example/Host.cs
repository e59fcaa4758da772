/*
 * Runs the game from text commands, one at a time. Start resets the engine and libraries, seeds
 * the random sources when asked, and routes the game's connectivity check to a loopback responder
 * or a closed port. It then points saves at a folder for the device and loads the main scene.
 * Execute runs one command through Command, then steps frames until PlayFabAdmin has no pending
 * answers. Command sends each word to a helper that acts as a player would: it moves the pointer
 * to drag figures, invokes public component methods by reflection, pauses, or moves the saved
 * close time back. Each helper returns a text report read from tiles, slots and visible texts, and
 * Start must run before any Execute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Area730.Notifications;
using AppodealAds.Unity.Api;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Unity's part: the main scene, its frames, and the player's commands
public static class Host
{
    /// <summary>
    /// Absolute folder under which each device id gets its own save folder. Start sets it before
    /// UseDevice reads it.
    /// </summary>
    private static string s_dataDir;
    /// <summary>
    /// Created on the first online Start and kept for the process, so later Starts get the same
    /// port. The responder thread reads it too.
    /// </summary>
    private static TcpListener s_responder;

    public static void Start(string dataDir, string deviceId, bool online, int? seed)
    {
        Engine.Reset();
        PlayFabClientAPI.ForgetAllCredentials();
        FB.Reset();
        Appodeal.Reset();
        AndroidNotifications.Reset();
        // Seeding Unity's Random fixes the draws SpawnFigure.SpawnNext makes, such as which figure
        // comes next.
        if (seed.HasValue)
        {
            UnityEngine.Random.InitState(seed.Value);
            PlayFabAdmin.Seed(seed.Value);
        }
        // The game's connectivity check goes through this proxy: a loopback responder, or a closed loopback port
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + (online ? ResponderPort() : ClosedPort()));
        // Set together with the proxy, so the game's reachability flag and its connectivity check
        // agree.
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        // Made absolute, so every persistentDataPath built from it is absolute too.
        s_dataDir = Path.GetFullPath(dataDir);
        // UseDevice combines with s_dataDir, so it has to come after the line above.
        UseDevice(deviceId);
        // The builder is registered under the name before the scene is loaded by that name. One
        // Step then runs the first frame.
        Engine.RegisterScene(MainScene.Name, MainScene.Build);
        Engine.LoadScene(MainScene.Name);
        Engine.Step();
    }

    // A command, then frames until the server has answered every call it made
    public static string Execute(string commandLine)
    {
        // The report is built before the waiting frames run, so it shows the state from before any
        // late server answers land.
        string result = Command(commandLine);
        while (PlayFabAdmin.AnswersPending)
        {
            Engine.Step();
        }
        return result;
    }

    static string Command(string commandLine)
    {
        // A null separator array splits on any whitespace: "  drag  spawn 14 " gives drag, spawn
        // and 14.
        string[] words = commandLine.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        // A missing word throws IndexOutOfRangeException on words[n]. Parse failures and game
        // exceptions go to the general handler, so Command returns text instead of throwing.
        try
        {
            switch (words[0])
            {
                case "play":
                    GameManager.Instance.PlayButtonHandler();
                    // One second of frames lets the button's effects settle before PlayPanel is
                    // read.
                    Engine.Run(1f);
                    return "play: " + (GameManager.Instance.PlayPanel.activeSelf ? "the board is shown" : "back home");
                case "drag":
                    return Drag(words[1], words[2]);
                case "click":
                    // Words after the target are joined again with single spaces, so "click T.M a
                    // b" passes "a b". With no such words, the method is looked up with no
                    // parameters.
                    return Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                case "wait":
                    // Invariant culture parses "0.5" the same way on any locale.
                    Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return "waited " + words[1] + " s";
                case "pause":
                case "resume":
                    Engine.SendApplicationPause(words[0] == "pause");
                    return words[0] == "pause" ? "paused" : "resumed";
                case "quit":
                    Engine.SendApplicationQuit();
                    return "quit";
                case "show":
                    return Show();
                case "device":
                    // Credentials and Facebook are reset and the scene is reloaded. Unlike in
                    // Start, Engine, Appodeal and notifications are not reset.
                    PlayFabClientAPI.ForgetAllCredentials();
                    FB.Reset();
                    UseDevice(words[1]);
                    Engine.LoadScene(MainScene.Name);
                    Engine.Step();
                    return "device " + words[1] + ": the game starts on it";
                case "away":
                    return Away(double.Parse(words[1], CultureInfo.InvariantCulture));
                case "grant":
                    return Grant(words[1], int.Parse(words[2], CultureInfo.InvariantCulture));
                case "news":
                    // After Trim the text starts with the four letters of "news", so Substring(4)
                    // keeps the rest: "  news Big  update " publishes "Big  update" with its inner
                    // spacing kept.
                    string body = commandLine.Trim().Substring(4).Trim();
                    PlayFabAdmin.PublishNews("News", body);
                    return "news published: " + body;
                default:
                    return "unknown command: " + words[0]
                        + " (play, drag FROM TO, click TYPE.METHOD [ARG], wait S, pause, resume, quit, show, device ID, away HOURS, grant CUR N, news TEXT)";
            }
        }
        catch (IndexOutOfRangeException)
        {
            return "missing argument: " + commandLine;
        }
        catch (Exception e)
        {
            return "error: " + e.GetType().Name + ": " + e.Message;
        }
    }

    static void UseDevice(string deviceId)
    {
        // The device id and the save folder switch together, so each id sees only its own saves.
        // CreateDirectory leaves an existing folder as it is.
        SystemInfo.deviceUniqueIdentifier = deviceId;
        Application.persistentDataPath = Path.Combine(s_dataDir, deviceId);
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    // FROM: spawn, hand, left, right; TO: a tile 0-35, left or right. The pointer carries the figure as a finger would.
    static string Drag(string from, string to)
    {
        GameManager game = GameManager.Instance;
        Draggable figure;
        switch (from)
        {
            case "spawn":
                // Live lists active objects first, so an active SpawnFigure wins over an inactive
                // one. The result is null when there is none.
                figure = Live<SpawnFigure>().Select(s => s.GetComponent<Draggable>()).FirstOrDefault();
                break;
            case "hand":
                figure = Live<Draggable>().FirstOrDefault(d => d.isHandOfGod);
                break;
            case "left":
                figure = game.LeftSlotFigure.GetComponent<Draggable>();
                break;
            case "right":
                figure = game.RightSlotFigure.GetComponent<Draggable>();
                break;
            default:
                return "drag from spawn, hand, left or right";
        }
        int tile;
        // The target is checked before the figure. A tile must parse as 0-35, so "36" or "x" gives
        // null and the usage text.
        Transform target = to == "left" ? game.leftHoldingSlot.transform
            : to == "right" ? game.rightHoldingSlot.transform
            : int.TryParse(to, out tile) && tile >= 0 && tile < 36 ? game.AllTiles[tile].transform : null;
        if (target == null)
        {
            return "drag to a tile 0-35, left or right";
        }
        if (figure == null || !figure.gameObject.activeInHierarchy)
        {
            return "drag " + from + ": not on the screen (play first)";
        }
        Image image = figure.GetComponent<Image>();
        // The sprite's name stands for the figure. A null sprite is reported as nothing to pick
        // up, but the drag still runs.
        string carried = image.sprite != null ? image.sprite.name : null;
        // Taken before the drag, so the report can show the place before and after.
        string before = Describe(to);

        // The parent and local position are saved, so the figure can be put back if the drop
        // leaves it under the same parent.
        Transform home = figure.transform.parent;
        Vector3 place = figure.transform.localPosition;
        // The pointer rests on the figure for one frame before the drag begins.
        PointAt(figure.transform.position);
        Engine.Step();
        try
        {
            figure.OnBeginDrag(new PointerEventData());
            // Three frames pass with the pointer over the target, so code that runs each frame can
            // follow it before the drop.
            PointAt(target.position);
            Engine.Step();
            Engine.Step();
            Engine.Step();
            figure.OnEndDrag(new PointerEventData());
        }
        catch (Exception e)
        {
            // A failing handler is logged, not returned, so the report below still shows what
            // changed.
            Debug.LogException(e);
        }
        if (figure.transform.parent == home)
        {
            // back in its place, as its layout would put it
            figure.transform.localPosition = place;
        }
        // One second of frames lets whatever the drop started run before the after-state is read.
        Engine.Run(1f);

        List<string> lines = new List<string>();
        lines.Add(carried == null ? "drag " + from + ": nothing to pick up" : "drag " + from + " (" + carried + ") to " + to);
        lines.Add((to == "left" || to == "right" ? to + " slot: " : "tile " + to + ": ") + before + " -> " + Describe(to));
        lines.Add("next: " + NextFigure());
        return string.Join("\n", lines);
    }

    // HiddenCursor sits a twentieth of the screen height above the pointer
    public static void PointAt(Vector3 point)
    {
        // This uses integer division. At a height of 1080 the lift is 54, so the pointer goes 54
        // below the point and the cursor drawn above it lands on the point.
        int lift = Screen.currentResolution.height / 20;
        Input.mousePosition = new Vector3(point.x, point.y - lift, 0);
    }

    // A button's OnClick or an animation event: TYPE[#N].METHOD [ARG] on the scene's component of that type
    static string Click(string target, string argument)
    {
        // The last dot splits type from method. A dot at or before index 0 means there is no type
        // name.
        int dot = target.LastIndexOf('.');
        if (dot <= 0)
        {
            return "click TYPE.METHOD [ARG]";
        }
        string typeName = target.Substring(0, dot);
        string methodName = target.Substring(dot + 1);
        int index = 0;
        // "Button#2.OnClick" picks the third Button found, at index 2. A non-number after '#'
        // throws FormatException, which Command reports.
        int hash = typeName.IndexOf('#');
        if (hash >= 0)
        {
            index = int.Parse(typeName.Substring(hash + 1), CultureInfo.InvariantCulture);
            typeName = typeName.Substring(0, hash);
        }
        // Types are matched by simple name in these two assemblies only. When names repeat, the
        // first type deriving from Component wins.
        Type type = new[] { typeof(GameManager).Assembly, typeof(Engine).Assembly }
            .SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
        if (type == null)
        {
            return "no component type " + typeName;
        }
        // Active objects come first, then inactive ones, each group in Engine.Objects order
        // because OrderBy keeps equal keys in place. So #0 is the first active component.
        List<Component> found = Engine.Objects.OrderBy(o => o.activeInHierarchy ? 0 : 1)
            .Select(o => o.GetComponent(type)).Where(c => c != null).ToList();
        if (index >= found.Count)
        {
            return "no " + typeName + "#" + index + " in the scene (" + found.Count + " found)";
        }
        // An argument selects a one-parameter method and no argument a parameterless one. The
        // first public instance method with that name and count wins.
        int parameters = argument == null ? 0 : 1;
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == parameters);
        if (method == null)
        {
            return "no public method " + typeName + "." + methodName + " with " + parameters + " argument(s)";
        }
        // The string is converted to the parameter's type, so "3" becomes 3 for an int. A type
        // Convert cannot reach throws, and Command reports it.
        object[] arguments = argument == null ? new object[0]
            : new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        string call = typeName + (hash >= 0 ? "#" + index : "") + "." + methodName + "(" + argument + ")";
        try
        {
            method.Invoke(found[index], arguments);
        }
        catch (TargetInvocationException e)
        {
            // Reflection wraps the game's exception. Its inner exception is logged and named in
            // the report, and a frame still runs, as it does on success.
            Debug.LogException(e.InnerException);
            Engine.Step();
            return "clicked " + call + ": it failed (" + e.InnerException.GetType().Name + ")";
        }
        Engine.Step();
        return "clicked " + call;
    }

    // The player leaves for some hours: the game saves, the saved close time moves back, the game starts again
    static string Away(double hours)
    {
        // Pausing first lets the game write its save before it is read back.
        Engine.SendApplicationPause(true);
        PerInstallDataManager saved = MySerializer.Load<PerInstallDataManager>(true);
        if (saved == null)
        {
            // Resumed again, so an away with no save leaves the game running as before.
            Engine.SendApplicationPause(false);
            return "away: nothing saved on this device yet";
        }
        // Moving the close time back makes the gap since closing look longer: "away 3" puts it
        // three hours earlier.
        saved.s_PerInstData.s_CloseTime -= TimeSpan.FromHours(hours);
        MySerializer.Save(saved, true);
        // Credentials are dropped and the scene is reloaded, so the game starts on the edited save
        // without a resume being sent.
        PlayFabClientAPI.ForgetAllCredentials();
        Engine.LoadScene(MainScene.Name);
        Engine.Step();
        return "away for " + hours + " h: the game starts again";
    }

    static string Grant(string currency, int amount)
    {
        string player = PlayFabAdmin.CurrentPlayerId;
        if (player == null)
        {
            return "grant: nobody is logged in";
        }
        PlayFabAdmin.GrantCurrency(player, currency, amount);
        // The balance is read back after the grant, so the report shows the server's new value.
        return "granted " + amount + " " + currency + " to " + player + " (now " + PlayFabAdmin.GetCurrency(player, currency) + ")";
    }

    static string Show()
    {
        List<string> lines = new List<string>();
        GameManager game = GameManager.Instance;
        // The grid is printed only with exactly 36 tiles, as six rows of six: tile i sits at row i
        // / 6, column i % 6.
        if (game != null && game.AllTiles.Count == 36)
        {
            for (int row = 0; row < 6; row++)
            {
                // Each cell is padded to 12 characters and the row's trailing spaces are trimmed,
                // so the columns line up.
                lines.Add(string.Concat(game.AllTiles.Skip(row * 6).Take(6).Select(t => Cell(t).PadRight(12))).TrimEnd());
            }
            lines.Add("next: " + NextFigure());
            lines.Add("left slot: " + Slot(game.leftHoldingSlot) + "; right slot: " + Slot(game.rightHoldingSlot));
        }
        // The chest line appears only while the helper's object is active and its image is
        // enabled.
        if (FigurePartHelper.Instance != null && FigurePartHelper.Instance.gameObject.activeInHierarchy
            && FigurePartHelper.Instance.GetComponent<Image>().enabled)
        {
            Sprite part = FigurePartHelper.Instance.GetComponent<Image>().sprite;
            lines.Add("chest part: " + (part != null ? part.name : "-"));
        }
        // Every active, enabled Text with non-empty text is listed with its scene path, in
        // Engine.Objects order.
        foreach (GameObject go in Engine.Objects)
        {
            Text text = go.GetComponent<Text>();
            if (go.activeInHierarchy && text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                lines.Add(PathOf(go.transform) + ": " + text.text);
            }
        }
        // Buttons on screen that are not interactable are gathered into one "off" line.
        List<string> off = Live<Button>().Where(b => b.gameObject.activeInHierarchy && !b.interactable).Select(b => PathOf(b.transform)).ToList();
        if (off.Count > 0)
        {
            lines.Add("off: " + string.Join(", ", off));
        }
        return string.Join("\n", lines);
    }

    static string Describe(string place)
    {
        GameManager game = GameManager.Instance;
        if (place == "left" || place == "right")
        {
            return Slot(place == "left" ? game.leftHoldingSlot : game.rightHoldingSlot);
        }
        // Drag has already checked the place, so this parse gets a number from 0 to 35.
        return Cell(game.AllTiles[int.Parse(place, CultureInfo.InvariantCulture)]);
    }

    static string Cell(Tile tile)
    {
        // An empty tile prints ".", and a citizen's name gets a "*": a citizen sheep shows
        // "sheep*".
        return tile.isOccupied ? tile.tileFigureName + (tile.isCitizen ? "*" : "") : ".";
    }

    static string Slot(HolderSlot slot)
    {
        // isBought is an int flag, and only 1 counts as bought.
        return (slot.isBought == 1 ? "bought" : "locked") + ", " + (slot.isOccupied ? slot.heldFigureName : "empty");
    }

    static string NextFigure()
    {
        return SpawnFigure.Instance != null ? SpawnFigure.Instance.ButtonFigureType : "-";
    }

    // An object's path in the scene, as `show` prints it
    public static string PathOf(Transform transform)
    {
        // Recurses up to the root, so a Text under Canvas and then Panel prints
        // "Canvas/Panel/Text".
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }

    static IEnumerable<T> Live<T>() where T : Component
    {
        // Inactive objects are included after the active ones. This order decides what
        // FirstOrDefault picks in Drag.
        return Engine.Objects.OrderBy(o => o.activeInHierarchy ? 0 : 1).Select(o => o.GetComponent<T>()).Where(c => c != null);
    }

    static int ClosedPort()
    {
        // Port 0 lets the system pick a free port. Once the listener stops, nothing listens there,
        // so connections to it are refused.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The loopback responder: every request gets "204 No Content"
    static int ResponderPort()
    {
        // Started only once, so a second online Start returns the same port without a second
        // thread.
        if (s_responder == null)
        {
            s_responder = new TcpListener(IPAddress.Loopback, 0);
            s_responder.Start();
            // A background thread does not keep the process alive at exit.
            new Thread(Respond) { IsBackground = true, Name = "responder" }.Start();
        }
        return ((IPEndPoint)s_responder.LocalEndpoint).Port;
    }

    static void Respond()
    {
        // Every connection gets this same empty 204 reply and is then closed.
        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 204 No Content\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
        while (true)
        {
            try
            {
                using (TcpClient client = s_responder.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // If a client sends no complete header within two seconds, Read throws
                    // IOException. The catch below then drops that client without an answer and
                    // waits for the next one.
                    stream.ReadTimeout = 2000;
                    byte[] buffer = new byte[4096];
                    string head = "";
                    int read;
                    // Reads until the blank line that ends the headers, or until the client closes
                    // the stream. Any request body is left unread.
                    while (!head.Contains("\r\n\r\n") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        head += Encoding.ASCII.GetString(buffer, 0, read);
                    }
                    stream.Write(answer, 0, answer.Length);
                }
            }
            catch (SocketException)
            {
            }
            catch (IOException)
            {
            }
        }
    }
}
