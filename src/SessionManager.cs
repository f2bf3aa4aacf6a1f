/*
 * Holds state shared across one session through a single instance: connection records, the current
 * patient, an audio session, cursor, screen info, canvas positions, ear SVG texts and a colour
 * theme. The private constructor creates the audio session, cursor, screen info and both
 * positions, so these start non-null. Device, customer, settings and patient stay null until
 * assigned and are cleared again by DisposeAtDisconnect. View-state changes reach subscribers
 * through stateAction.
 */
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.BusinessLogic
{
    public class SessionManager
    {

        static readonly SessionManager _instance = new SessionManager();

        public static SessionManager GetInstance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Starts with an empty handler, so invoking it works with no subscribers.
        /// </summary>
        public event Action<ViewState> stateAction = delegate { };

        /// <summary>
        /// Call state action
        /// </summary>
        public void CallStateAction(ViewState viewState)
        {
            // DynamicInvoke calls through reflection, so an exception thrown in a handler reaches
            // the caller wrapped in TargetInvocationException.
            stateAction?.DynamicInvoke(viewState);
        }

        public Device Device { get; set; }
        public Customer Customer { get; set; }

        public AutoTestSettings AutoTestSettings { get; set; }

        public Patient CurrentPatient
        {
            get { return _currentPatient; }
            set { _currentPatient = value; }
        }
        private Patient _currentPatient = null;

        public Position_class AudCanvas1_Possition;
        public Position_class AudCanvas2_Possition;

        //audio session
        public AudioSession A1 { get; set; }

        private string _leftEarSvgString = "";
        private string _rightEarSvgString = "";

        public string LeftEarSvgString
        { get { return _leftEarSvgString; } set { _leftEarSvgString = value; } }

        public string RightEarSvgString
        { get { return _rightEarSvgString; } set { _rightEarSvgString = value; } }


        private int _colourTheme = 0;

        public int ColourTheme
        {
            set { _colourTheme = value; }
        }

        /// <summary>
        /// Formats as at least six upper-case hex digits: 255 gives "0000FF" and -1 gives
        /// "FFFFFFFF".
        /// </summary>
        private string _colourThemeHex
        {
            get { return _colourTheme.ToString("X6"); }
        }

        public string ColourThemeHex
        {
            get { return _colourThemeHex; }
        }

        public bool Dark_Overlay_Visible { get; set; }

        public Screen_Info_Class ScreenInfo;

        public CursorClass Cursor;

        /// <summary>
        /// Clears only the connection-related references. A1, Cursor, ScreenInfo, the canvas
        /// positions, the SVG strings and the theme survive a disconnect.
        /// </summary>
        public void DisposeAtDisconnect()
        {
            AutoTestSettings = null;
            Customer = null;
            Device = null;
            _currentPatient = null;
        }
        SessionManager()
        {
            A1 = new AudioSession();
            Cursor = new CursorClass();
            ScreenInfo = new Screen_Info_Class();

            AudCanvas1_Possition = new Position_class();
            AudCanvas2_Possition = new Position_class();
        }
    }
}
