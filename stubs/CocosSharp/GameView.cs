// Stand-in for CocosSharp's game view, content manager and textures: runs the scene's schedules on the host loop at a fixed 60 frames a second and hands touches to the listeners.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace CocosSharp
{
    public class CCContentManager
    {
        public static CCContentManager SharedContentManager { get; } = new CCContentManager();

        public string RootDirectory { get; set; } = "Content";

        public List<string> SearchPaths { get; set; } = new List<string>();

        // The first of RootDirectory/path/file over the search paths, then RootDirectory/file; null if none exists.
        internal string Find(string fileName)
        {
            var root = Path.Combine(AppContext.BaseDirectory, RootDirectory);
            foreach (var searchPath in SearchPaths.Concat(new[] { "" }))
            {
                var path = Path.Combine(root, searchPath, fileName);
                if (File.Exists(path))
                    return path;
            }
            return null;
        }
    }

    public class CCTexture2D
    {
        // A file that is not found gives an empty texture, as a missing picture draws nothing.
        public CCTexture2D(string file)
        {
            var path = CCContentManager.SharedContentManager.Find(file);
            ContentSizeInPixels = path == null ? new CCSize() : SizeOf(File.ReadAllBytes(path));
        }

        public CCTexture2D(byte[] data, CCSurfaceFormat pixelFormat, bool mipMap)
        {
            ContentSizeInPixels = SizeOf(data);
        }

        public CCSize ContentSizeInPixels { get; }

        // Only the size is read: a PNG's header holds it; other data gives an empty size.
        static CCSize SizeOf(byte[] data)
        {
            byte[] signature = { 0x89, (byte)'P', (byte)'N', (byte)'G' };
            if (data == null || data.Length < 24 || !data.Take(4).SequenceEqual(signature))
                return new CCSize();
            return new CCSize(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
        }

        static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }

    public class CCGameView
    {
        const float FrameTime = 1f / 60;

        CCScene runningScene;
        bool running;

        internal CCGameView(CCSize designResolution, CCSize viewSize)
        {
            DesignResolution = designResolution;
            ViewSize = viewSize;
        }

        public CCSize DesignResolution { get; set; }

        public CCSize ViewSize { get; }

        public CCViewResolutionPolicy ResolutionPolicy { get; set; }

        public CCContentManager ContentManager => CCContentManager.SharedContentManager;

        public bool Paused { get; set; }

        public void RunWithScene(CCScene scene)
        {
            runningScene = scene;
            scene.Enter(scene);
            if (running)
                return;
            running = true;
            Device.StartTimer(TimeSpan.FromSeconds(FrameTime), () =>
            {
                if (running && !Paused)
                    Tick(FrameTime);
                return running;
            });
        }

        // A tap at a point of the design resolution (origin bottom left): each touch listener, topmost node first, may claim it.
        public void DispatchTouch(CCPoint location)
        {
            if (runningScene == null || Paused)
                return;
            var touch = new CCTouch(location);
            var touchEvent = new CCEvent();
            var seen = new HashSet<CCEventListener>();
            foreach (var node in runningScene.NodesTopmostFirst().Where(n => n.Visible).ToList())
            {
                foreach (var listener in node.Listeners.OfType<CCEventListenerTouchOneByOne>())
                {
                    if (!seen.Add(listener) || listener.OnTouchBegan == null || !listener.OnTouchBegan(touch, touchEvent))
                        continue;
                    listener.OnTouchEnded?.Invoke(touch, touchEvent);
                    if (listener.IsSwallowTouches)
                        return;
                }
            }
        }

        // For the phone stand-in: the visible labels of the running scene, each with the point a
        // tap on it touches (the middle of the button it sits on; null for a label on a layer).
        public IEnumerable<(string Text, CCPoint? Tap)> VisibleLabels()
        {
            return runningScene == null ? Enumerable.Empty<(string, CCPoint?)>() : runningScene.VisibleLabels();
        }

        internal void Stop()
        {
            running = false;
        }

        void Tick(float dt)
        {
            foreach (var node in runningScene.NodesTopmostFirst().ToList())
                node.RunSchedules(dt);
        }
    }

    // The Xamarin.Forms view that holds the game; ViewCreated hands over the game view once the view is on a page.
    public class CocosSharpView : View
    {
        CCGameView gameView;
        bool paused;

        public Size DesignResolution { get; set; }

        public EventHandler ViewCreated { get; set; }

        public bool Paused
        {
            get { return paused; }
            set
            {
                paused = value;
                if (gameView != null)
                    gameView.Paused = value;
            }
        }

        public CCGameView GameView => gameView;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
            {
                gameView?.Stop();
                gameView = null;
                return;
            }
            if (gameView != null)
                return;
            var design = new CCSize((float)DesignResolution.Width, (float)DesignResolution.Height);
            var viewSize = Width > 0 && Height > 0 ? new CCSize((float)Width, (float)Height) : design;
            gameView = new CCGameView(design, viewSize) { Paused = paused };
            ViewCreated?.Invoke(gameView, EventArgs.Empty);
        }
    }
}
