// Stand-in for CocosSharp's scene graph (nodes, layers, sprites, labels, draw nodes, touch listeners): keeps positions and sizes, draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CocosSharp
{
    public class CCNode
    {
        readonly List<CCNode> children = new List<CCNode>();
        readonly List<ScheduleEntry> schedules = new List<ScheduleEntry>();
        readonly List<CCEventListener> listeners = new List<CCEventListener>();

        class ScheduleEntry
        {
            public Action<float> Selector;
            public float Interval;
            public float Elapsed;
        }

        internal CCNode Parent { get; private set; }

        internal CCScene Scene { get; private set; }

        internal bool IsRunning { get; private set; }

        internal int ZOrder { get; private set; }

        public virtual CCSize ContentSize { get; set; }

        public CCPoint Position { get; set; }

        public float PositionX
        {
            get { return Position.X; }
            set { Position = new CCPoint(value, Position.Y); }
        }

        public float PositionY
        {
            get { return Position.Y; }
            set { Position = new CCPoint(Position.X, value); }
        }

        public CCPoint AnchorPoint { get; set; }

        public bool IgnoreAnchorPointForPosition { get; set; }

        public float Rotation { get; set; }

        public float ScaleX { get; set; } = 1;

        public float ScaleY { get; set; } = 1;

        public float Scale
        {
            get { return ScaleX; }
            set { ScaleX = value; ScaleY = value; }
        }

        public CCSize ScaledContentSize => new CCSize(ContentSize.Width * ScaleX, ContentSize.Height * ScaleY);

        public bool Visible { get; set; } = true;

        public CCColor3B Color { get; set; } = CCColor3B.White;

        public byte Opacity { get; set; } = 255;

        public void AddChild(CCNode child, int zOrder = 0)
        {
            child.Parent = this;
            child.ZOrder = zOrder;
            children.Add(child);
            if (IsRunning)
                child.Enter(Scene);
        }

        public void AddEventListener(CCEventListener listener)
        {
            listeners.Add(listener);
        }

        /// <summary>
        /// Scheduling the same selector twice adds a second entry that runs alongside the first;
        /// the library updates the interval of the existing one instead.
        /// </summary>
        public void Schedule(Action<float> selector, float interval = 0)
        {
            schedules.Add(new ScheduleEntry { Selector = selector, Interval = interval });
        }

        public void Unschedule(Action<float> selector)
        {
            schedules.RemoveAll(s => s.Selector == selector);
        }

        protected virtual void AddedToScene()
        {
        }

        // Node space to world space: anchor, scale, rotation (clockwise degrees) and position, up to the scene.
        public CCPoint ConvertToWorldspace(CCPoint point)
        {
            for (var node = this; node != null && !(node is CCScene); node = node.Parent)
                point = node.ToParentSpace(point);
            return point;
        }

        CCPoint ToParentSpace(CCPoint point)
        {
            float x = point.X, y = point.Y;
            if (!IgnoreAnchorPointForPosition)
            {
                x -= AnchorPoint.X * ContentSize.Width;
                y -= AnchorPoint.Y * ContentSize.Height;
            }
            x *= ScaleX;
            y *= ScaleY;
            double radians = -Rotation * Math.PI / 180.0;
            float rx = (float)(x * Math.Cos(radians) - y * Math.Sin(radians));
            float ry = (float)(x * Math.Sin(radians) + y * Math.Cos(radians));
            return new CCPoint(rx + Position.X, ry + Position.Y);
        }

        internal virtual void Enter(CCScene scene)
        {
            Scene = scene;
            IsRunning = true;
            AddedToScene();
            foreach (var child in children.ToList())
                if (!child.IsRunning)
                    child.Enter(scene);
        }

        // Topmost first: later and higher-z children before their parent.
        internal IEnumerable<CCNode> NodesTopmostFirst()
        {
            foreach (var child in children.OrderByDescending(c => c.ZOrder).ThenByDescending(c => children.IndexOf(c)).ToList())
                foreach (var node in child.NodesTopmostFirst())
                    yield return node;
            yield return this;
        }

        internal IEnumerable<CCEventListener> Listeners => listeners;

        internal IEnumerable<(string Text, CCPoint? Tap)> VisibleLabels()
        {
            if (!Visible)
                yield break;
            if (this is CCLabel label && !string.IsNullOrEmpty(label.Text))
                yield return (label.Text, Parent == null || Parent is CCLayer ? (CCPoint?)null
                    : Parent.ConvertToWorldspace(new CCPoint(Parent.ContentSize.Width / 2, Parent.ContentSize.Height / 2)));
            foreach (var child in children.ToList())
                foreach (var item in child.VisibleLabels())
                    yield return item;
        }

        internal void RunSchedules(float dt)
        {
            foreach (var schedule in schedules.ToList())
            {
                if (!schedules.Contains(schedule))
                    continue;
                schedule.Elapsed += dt;
                if (schedule.Elapsed >= schedule.Interval)
                {
                    float elapsed = schedule.Elapsed;
                    schedule.Elapsed = 0;
                    schedule.Selector(elapsed);
                }
            }
        }
    }

    public class CCLayer : CCNode
    {
        public CCLayer()
        {
            IgnoreAnchorPointForPosition = true;
            AnchorPoint = new CCPoint(0.5f, 0.5f);
        }

        // A layer without a size of its own covers the scene.
        internal override void Enter(CCScene scene)
        {
            if (ContentSize.Width == 0 && ContentSize.Height == 0)
                ContentSize = scene.ContentSize;
            base.Enter(scene);
        }
    }

    public class CCLayerColor : CCLayer
    {
        public CCLayerColor(CCColor4B color)
        {
            Color = new CCColor3B(color.R, color.G, color.B);
            Opacity = color.A;
        }
    }

    public class CCScene : CCNode
    {
        public CCScene(CCGameView gameView)
        {
            GameView = gameView;
            ContentSize = gameView.DesignResolution;
        }

        public CCGameView GameView { get; }

        public void AddLayer(CCLayer layer)
        {
            AddChild(layer);
        }
    }

    public class CCSprite : CCNode
    {
        CCTexture2D texture;

        public CCSprite()
        {
            AnchorPoint = new CCPoint(0.5f, 0.5f);
        }

        public CCSprite(string fileName, CCRect? texRectInPixels = null) : this(new CCTexture2D(fileName), texRectInPixels)
        {
        }

        /// <summary>
        /// The rotated flag is ignored here, while the library uses it for frames stored rotated in
        /// a texture atlas.
        /// </summary>
        public CCSprite(CCTexture2D texture, CCRect? texRectInPixels = null, bool rotated = false) : this()
        {
            Texture = texture;
            if (texRectInPixels.HasValue)
                ContentSize = texRectInPixels.Value.Size;
        }

        // A sprite without a size of its own takes its texture's size.
        public CCTexture2D Texture
        {
            get { return texture; }
            set
            {
                texture = value;
                if (value != null && ContentSize.Width == 0 && ContentSize.Height == 0)
                    ContentSize = value.ContentSizeInPixels;
            }
        }

        public CCBlendFunc BlendFunc { get; set; }

        public bool IsAntialiased { get; set; }
    }

    public class CCLabel : CCNode
    {
        /// <summary>
        /// The font name, size and format are ignored and ContentSize stays zero here, while a
        /// library label takes the size of its rendered text.
        /// </summary>
        public CCLabel(string text, string fontName, float fontSize, CCLabelFormat labelFormat)
        {
            Text = text;
            AnchorPoint = new CCPoint(0.5f, 0.5f);
        }

        public string Text { get; set; }
    }

    public class CCDrawNode : CCNode
    {
        // The node grows to hold what is drawn on it.
        public void DrawRect(CCRect rect, CCColor4B fillColor)
        {
            ContentSize = new CCSize(Math.Max(ContentSize.Width, rect.Origin.X + rect.Size.Width),
                                     Math.Max(ContentSize.Height, rect.Origin.Y + rect.Size.Height));
        }
    }

    public class CCEvent
    {
    }

    public class CCTouch
    {
        public CCTouch(CCPoint location)
        {
            Location = location;
        }

        public CCPoint Location { get; }
    }

    public class CCEventListener
    {
    }

    public class CCEventListenerTouchOneByOne : CCEventListener
    {
        public bool IsSwallowTouches { get; set; }

        public Func<CCTouch, CCEvent, bool> OnTouchBegan { get; set; }

        public Action<CCTouch, CCEvent> OnTouchEnded { get; set; }
    }
}
