/*
 * Adds touch-drag vertical scrolling to Noesis ScrollViewers. Each ScrollViewer is wrapped in a
 * ScrollViewerListObject that keeps its own gesture state. Registering the wrapper with the list
 * hooks its press, move and release handlers to the viewer's mouse events. A press records the
 * start point and the current offset. Each move then scrolls to that offset plus the scaled
 * distance dragged, and a release records whether any scrolling happened.
 */
using System.Collections.Generic;
using Noesis;
using UnityEngine;

/*
 * Class to scroll through ScrollViewerObjects with touching.
 * It holds a list containing ScrollViewerListObjects.
 */
public class GCScrollViewerList
{
    public List<ScrollViewerListObject> ScrollViewerList;

    /// <summary>
    /// Scales screen pixels to a 1536-pixel reference height, computed once for the type. For
    /// example, with Screen.height 768 the factor is 2.
    /// </summary>
    static float ScreenScalefactor = 1536f / Screen.height;     // fixed value

    public GCScrollViewerList()
    {
        ScrollViewerList = new List<ScrollViewerListObject>();
        ScrollViewerList.Clear();
    }

    /// <summary>
    /// A null argument is returned unchanged and nothing is registered.
    /// </summary>
    public ScrollViewerListObject Add(ScrollViewerListObject NewScrollViewerListObject)
    {
        if (NewScrollViewerListObject != null)
        {
            ScrollViewerList.Add(NewScrollViewerListObject);
            NewScrollViewerListObject.ScrollView.MouseLeftButtonDown += NewScrollViewerListObject.OnTouch;
            NewScrollViewerListObject.ScrollView.MouseMove += NewScrollViewerListObject.OnTouchMove;
            NewScrollViewerListObject.ScrollView.MouseLeftButtonUp += NewScrollViewerListObject.OnTouchLost;
        }
        return NewScrollViewerListObject;
    }


    public void Remove(ScrollViewerListObject oScrollViewerListObject)
    {
        ScrollViewerList.Remove(oScrollViewerListObject);
    }

    public void Clear()
    {
        ScrollViewerList.Clear();
    }

    // subclass to safe all needed informations for an instance of a ScrollViewer
    public class ScrollViewerListObject
    {
        public ScrollViewer ScrollView;
        public Vector2 Start;
        public Vector2 Previous;
        public Vector2 StartOffset;
        public Vector2 Velocity;
        public bool HasMouse;
        public bool IsScrolling;
        public bool HasScrolled;

        /// <summary>
        /// While false, move events cancel the current gesture instead of scrolling.
        /// </summary>
        bool IsEnabled = true;

        public ScrollViewerListObject()
        {
            ScrollView = null;
            Start = new Vector2(0.0f, 0.0f);
            Previous = new Vector2(0.0f, 0.0f);
            StartOffset = new Vector2(0.0f, 0.0f);
            Velocity = new Vector2(0.0f, 0.0f);
            HasMouse = false;
            IsScrolling = false;
            HasScrolled = false;
        }

        public ScrollViewerListObject(ScrollViewer _ScrollView)
        {
            ScrollView = _ScrollView;
            // VerticalFirst tells the viewer to treat drags as vertical panning first.
            ScrollView.SetPanningMode(PanningMode.VerticalFirst);
            Start = new Vector2(0.0f, 0.0f);
            Previous = new Vector2(0.0f, 0.0f);
            StartOffset = new Vector2(0.0f, 0.0f);
            Velocity = new Vector2(0.0f, 0.0f);
            HasMouse = false;
            IsScrolling = false;
            HasScrolled = false;
        }

        /// <summary>
        /// The offset at press time is the base that every later move is measured against, so
        /// dragging is absolute rather than incremental.
        /// </summary>
        public void OnTouch(BaseComponent sender, MouseButtonEventArgs e)
        {
            Start = new Vector2(e.position.x, e.position.y);
            Previous = Start;
            Velocity = new Vector2(0.0f, 0.0f);
            StartOffset = new Vector2(ScrollView.GetHorizontalOffset(), ScrollView.GetVerticalOffset());
            HasMouse = true;
            IsScrolling = false;
            HasScrolled = false;
        }

        /// <summary>
        /// IsScrolling is set only if at least one move actually scrolled, which separates a drag
        /// from a tap.
        /// </summary>
        public void OnTouchLost(BaseComponent sender, MouseButtonEventArgs e)
        {
            HasMouse = false;
            if (HasScrolled)
            {
                IsScrolling = true;
            }
        }

        public void OnTouchMove(BaseComponent sender, MouseEventArgs e)
        {
            if (!IsEnabled)
            {
                HasMouse = false;
                IsScrolling = false;
                return;
            }

            Vector3 mousePosition = new Vector3();
            if (HasMouse)
            {
                mousePosition.x = e.position.x;
                mousePosition.y = e.position.y;
                // Velocity is only the raw-pixel change since the previous move event, not a rate
                // over time.
                Velocity.x = Previous.x - mousePosition.x;
                Velocity.y = Previous.y - mousePosition.y;
                Previous = new Vector2(mousePosition.x, mousePosition.y);
                mousePosition.x *= ScreenScalefactor;
                mousePosition.y = Screen.height - mousePosition.y;
                mousePosition.y *= ScreenScalefactor;

                // activate touch screen
                float distance = Start.y - e.position.y;
                float moveTo = StartOffset.y + (distance*ScreenScalefactor);

                // Largest valid vertical offset. Clamping to the range 0 to this value keeps the
                // target inside the content.
                float scrollableHeight = ScrollView.GetExtentHeight() - ScrollView.GetViewportHeight();

                // Moves of half a pixel or less since the last event are ignored, so jitter during
                // a tap does not scroll.
                if (Mathf.Abs(Velocity.y) > 0.5f)
                {
                    ScrollView.ScrollToVerticalOffset(Mathf.Clamp(moveTo,0,scrollableHeight));
                    HasScrolled = true;

                    // Focus is dropped once a drag scrolls, so a focused control does not keep
                    // input while the list moves.
                    MainWindow.GetInstance().LoseFocus();
                }

            }
        }

        public void SetEnabled(bool bEnabled)
        {
            IsEnabled = bEnabled;
        }
    };

}
