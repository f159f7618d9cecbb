/*
 * Draws a Unity IMGUI overlay: a fading intro screen with logos, then five pages of text, pictures
 * and movies that Tab cycles through, plus an Escape menu to restart or quit. Awake finds the two
 * MyMovie components and the Environment, Start loads the default-language pictures, Update reads
 * keys, and OnGUI draws what pageNumber, displayMenu and introAlpha select on each GUI pass. On
 * pages 4 and 5 a MyMovie frame sequence plays while the MoveCursors coroutine slides a cursor
 * along a timeline picture in step with it. Pages 2 and 3 switch Environment display flags on, and
 * other pages switch them off. Every key except L waits for IsGUILoaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Random = UnityEngine.Random;

/// <summary>
/// Reads its movies and Environment from the same GameObject through GetComponent, and takes every
/// translated text from GUIContentReader by key, so both must exist before any page is drawn.
/// </summary>
public class MyGUI : MonoBehaviour {

    public GUIContent logo;
    public GUIContent logoSYVEDEX;
    public GUIContent logoBRIVIRIA;
    public GUIContent logoSOLMELIO;
    public GUIContent WhiteFighterPicture;
    public GUIContent BlackFighterPicture;
    public GUIContent WhiteCruiserPicture;
    public GUIContent BlackCruiserPicture;
    public GUIContent WhiteSquadPicture;
    public GUIContent BlackFregatePicture;

    public GUIStyle textContent;
    public GUIStyle thumbnail;
    public GUIStyle box;
    public GUIStyle matrixStyle;
    public GUIStyle videoStyle;
    public GUIStyle orangeText;
    public GUIStyle cyanText;
    public GUIStyle cursorColor;
    public GUIStyle menuButton;

    /// <summary>
    /// The matrix and the two timelines are filled at run time by SetLanguage from
    /// language-specific PNG files, not set in the inspector.
    /// </summary>
    private GUIContent matrix = new GUIContent();
    private GUIContent timeline1 = new GUIContent();
    private GUIContent timeline2 = new GUIContent();

    /// <summary>
    /// Set in Awake by matching movieName; pages 4 and 5 and IsGUILoaded dereference these two
    /// without a null check.
    /// </summary>
    private MyMovie movie1;
    private MyMovie movie2;
    private GUIContentReader reader;
    private Environment environment;

    /// <summary>
    /// Held across frames from LeftShift down and up events, so a Tab press can step backwards; the
    /// right shift key is not read.
    /// </summary>
    private bool shiftPressed;

    /// <summary>
    /// Highest page index; pageNumber runs from 0, which shows only the scene, to this value, so
    /// Tab cycles through six states.
    /// </summary>
    private int numberOfPages = 5;

    //common
    public float mainBoxWidth = 800;
    public float mainBoxHeight = 570;
    public float topMargin = 75;
    public float leftMargin = 10;
    public float rightMargin = 10;
    public float bottomMargin = 10;

    public float verticalAdjustment = -20;
    public float horizontalAdjustment = 0;

    public float logoMinimumDisplayDuration = 3f;

    public float logoSize = 1.0f;
    public float logoVerticalOffset = 16;
    public float logoHorizontalOffset = 0;
    private float logoDefaultH;
    private float logoDefaultW;

    /// <summary>
    /// Starts fully opaque; while it is above zero OnGUI draws the intro instead of the pages, and
    /// it only starts falling once IsGUILoaded is true.
    /// </summary>
    private float introAlpha = 1f;
    public float fadingSpeed = 1f;

    //intro intermédiaire
    private float logoSYVEDEXDefaultH;
    private float logoSYVEDEXDefaultW;
    private float logoBRIVIRIADefaultH;
    private float logoBRIVIRIADefaultW;
    private float logoSOLMELIODefaultH;
    private float logoSOLMELIODefaultW;

    public float logoSYVEDEXSize = 0.4f;
    public float logoBRIVIRIASize = 0.4f;
    public float logoSOLMELIOSize = 0.4f;

    public float introLogoVerticalOffset = 0;
    public float introTextHeight = 60;
    public float introBottomMargin = 10;
    public float logoPadding = 40;

    //page1
    public float p1TopGap = 40;
    public float column1Width = 80;
    public float column2Width = 310;
    public float column3Width = 80;
    public float column4Width = 310;

    public float Line1H = 82;
    public float Line2H = 87;
    public float Line3H = 115;

    public float p1Intro1Height = 48;
    public float p1Intro2Height = 83;
    public float p1GalaxianHeight;
    public float p1GalaxianWidth;
    public float p1IODAHeight;
    public float p1IODAWidth;

    //page2
    public float p2Title1H = 30;
    public float p2Content1_1H = 60;
    public float p2Subtitle1H = 40;
    public float p2Content1_2H = 55;

    public float p2Title2H = 30;
    public float p2Content2_1H = 60;
    public float p2Subtitle2H = 40;
    public float p2Content2_2H = 75;

    public float p2Title3H = 30;
    public float p2Content3_1H = 60;
    public float p2Subtitle3H = 40;
    public float p2Content3_2H = 75;

    public float p2Subtitle1W = 215;
    public float p2Subtitle2W = 120;
    public float p2Subtitle3W = 205;

    //page3
    public float p3TitleH = 30;
    public float p3ContentH = 60;
    public float p3MatrixSize = 1;
    private float p3MatrixDefaultH;
    private float p3MatrixDefaultW;
    private float p3MatrixH;
    private float p3MatrixW;
    public float p3LegendH = 30;

    //page4
    public float p4TitleH = 40;
    public float p4TitleW = 350;
    public Vector2 p4TitlePosition = Vector2.zero;

    public float p4ContentH = 175;
    public float p4ContentW = 450;
    public Vector2 p4ContentPosition = new Vector2(0, 40);

    public float p4VideoSize = 0.7f;
    public Vector2 p4VideoPosition = new Vector2(450, 10);
    private float p4VideoDefaultH;
    private float p4VideoDefaultW;

    public float p4TimelineSize = 1;
    public Vector2 p4TimelinePosition = new Vector2(15, 280);
    private float p4TimelineDefaultH;
    private float p4TimelineDefaultW;

    public float p4CursorW = 2;
    public float p4CursorH = 110;
    public Vector2 p4CursorPosition = new Vector2(96, 316);
    public float p4CursorStartPosition = 96;
    public float p4CursorEndPosition = 687;
    /// <summary>
    /// Pixels per second, computed in OnGUI from the cursor's travel and the movie's Duration; it
    /// stays 0 until that first computation.
    /// </summary>
    private float p4CursorSpeed;

    //page5
    public float p5TitleH = 40;
    public float p5TitleW = 450;
    public Vector2 p5TitlePosition = Vector2.zero;

    public float p5ContentH = 165;
    public float p5ContentW = 450;
    public Vector2 p5ContentPosition = new Vector2(0, 40);

    public float p5VideoSize = 0.7f;
    public Vector2 p5VideoPosition = new Vector2(450, 10);
    private float p5VideoDefaultH;
    private float p5VideoDefaultW;

    public float p5TimelineSize = 1;
    public Vector2 p5TimelinePosition = new Vector2(2, 250);
    private float p5TimelineDefaultH;
    private float p5TimelineDefaultW;

    public float p5CursorW = 2;
    public float p5CursorH = 152;
    public Vector2 p5CursorPosition = new Vector2(79, 285);
    public float p5CursorStartPosition = 79;
    public float p5CursorEndPosition = 754;
    private float p5CursorSpeed;

    //other
    private bool isMoveCursorsRunning;
    private string protocol;
    private bool displayMenu;

    /// <summary>
    /// 0 means no page is shown; 1 to 5 pick the switch case in OnGUI.
    /// </summary>
    private int pageNumber;

    /// <summary>
    /// Method called when this object is present in the game at the start of the simulation.
    /// </summary>
    private void Awake() {
        // Only the names "DemoTrack" and "DemoSquad" are taken, with an exact match; other MyMovie
        // components are ignored, and if two share a name the later one in the array wins.
        MyMovie[] movies = GetComponents<MyMovie>();
        foreach (MyMovie movie in movies) {
            if (movie.movieName == "DemoTrack") {
                movie1 = movie;
            } else if (movie.movieName == "DemoSquad") {
                movie2 = movie;
            }
        }

        environment = GetComponent<Environment>();
        // A missing Environment is only logged here, but OnGUI reads its flags on every pass once
        // the intro ends.
        if (environment == null) {
            Debug.Log("GUI: Environment component not found.");
        }
    }

    /// <summary>
    /// Method called at the beginning of the first frame.
    /// </summary>
    private void Start() {
        // Picks the URL prefix before any picture is requested, because SetLanguage builds its
        // paths from it.
        if (Application.isWebPlayer) {
            protocol = string.Empty;
        } else {
            protocol = "file://";
        }

        // The reader is fetched before SetLanguage starts, since that coroutine sets
        // reader.Language on its first step.
        reader = GUIContentReader.GetInstance();

        //default language
        StartCoroutine(SetLanguage("french"));

        //logo
        if (logo.image != null) {
            logoDefaultH = logo.image.height;
            logoDefaultW = logo.image.width;
        } else {
            Debug.Log("logo GUIContent is null.");
        }

        //logoSYVEDEX
        if (logoSYVEDEX.image != null) {
            logoSYVEDEXDefaultH = logoSYVEDEX.image.height;
            logoSYVEDEXDefaultW = logoSYVEDEX.image.width;
        } else {
            Debug.Log("logo SYVEDEX GUIContent is null.");
        }

        //logoBRIVIRIA
        if (logoBRIVIRIA.image != null) {
            logoBRIVIRIADefaultH = logoBRIVIRIA.image.height;
            logoBRIVIRIADefaultW = logoBRIVIRIA.image.width;
        } else {
            Debug.Log("logo BRIVIRIA GUIContent is null.");
        }

        //logoSOLMELIO
        if (logoSOLMELIO.image != null) {
            logoSOLMELIODefaultH = logoSOLMELIO.image.height;
            logoSOLMELIODefaultW = logoSOLMELIO.image.width;
        } else {
            Debug.Log("logo SOLMELIO GUIContent is null.");
        }
    }

    /// <summary>
    /// Method called at the beginning of each frame.
    /// </summary>
    private void Update() {
        // Page and menu keys are ignored until the movies are loaded and the minimum logo time has
        // passed, which also keeps movie1 and movie2 frames readable below.
        if (IsGUILoaded()) {
            if (Input.GetKeyDown(KeyCode.Tab)) {
                // Example: on page 5 a Tab gives 6, which wraps to 0; on page 0 Shift+Tab gives
                // -1, which wraps to 5.
                if (shiftPressed) {
                    pageNumber--;
                } else {
                    pageNumber++;
                }

                if (pageNumber > numberOfPages) {
                    pageNumber = 0;
                } else if (pageNumber < 0) {
                    pageNumber = numberOfPages;
                }

                // Turning a page also closes the menu and resets the time scale to normal speed.
                if (displayMenu) {
                    displayMenu = false;
                    Time.timeScale = 1f;
                }
            }

            if (Input.GetKeyDown(KeyCode.LeftShift)) {
                shiftPressed = true;
            }

            if (Input.GetKeyUp(KeyCode.LeftShift)) {
                shiftPressed = false;
            }

            // Escape toggles the menu and always returns to page 0, so a page is never drawn
            // behind the menu when it reopens.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                displayMenu = !displayMenu;
                pageNumber = 0;
            }

            // Re-read on every frame because MyMovie replaces frame.image at each step, and OnGUI
            // sizes the video labels from these values.
            p4VideoDefaultH = movie1.frame.image.height;
            p4VideoDefaultW = movie1.frame.image.width;
            p5VideoDefaultH = movie2.frame.image.height;
            p5VideoDefaultW = movie2.frame.image.width;
        }

        // The language toggle is read even before the GUI is loaded; any language other than these
        // two is left unchanged.
        if (Input.GetKeyDown(KeyCode.L)) {
            if (reader.Language == "french") {
                StartCoroutine(SetLanguage("english"));
            } else if (reader.Language == "english") {
                StartCoroutine(SetLanguage("french"));
            }
        }
    }

    /// <summary>
    /// Load a picture from the hard drive.
    /// </summary>
    /// <param name="content">Container</param>
    /// <param name="path">Path to the file</param>
    /// <returns></returns>
    private IEnumerator LoadPicture(GUIContent content, string path) {
        // Polls the request once per frame at end of frame until the download finishes, so the
        // caller waits several frames for one picture.
        WWW www = new WWW(path);
        while (!www.isDone) {
            yield return new WaitForEndOfFrame();
        }

        // Each read of www.texture makes a new texture, so it is read once.
        Texture2D texture = www.texture;
        // A failed load leaves the content's previous image in place, so a missing file for one
        // language keeps the other language's picture.
        if (texture != null) {
            content.image = texture;
        }        
    }

    /// <summary>
    /// Coroutine to set the GUI language.
    /// </summary>
    /// <param name="language">Language (french |english)</param>
    private IEnumerator SetLanguage(string language) {
        // The reader's language is switched first, so texts change at once while the pictures
        // follow over the next frames.
        if (language == "french") {
            reader.Language = "french";
            // Each yield waits for its picture before the next starts, so the three load one after
            // another and all are done before the sizes are read below.
            yield return StartCoroutine(LoadPicture(matrix, protocol + Application.dataPath + "/matrix_FR.png"));
            yield return StartCoroutine(LoadPicture(timeline1, protocol + Application.dataPath + "/timeline1_FR.png"));
            yield return StartCoroutine(LoadPicture(timeline2, protocol + Application.dataPath + "/timeline2_FR.png"));
        } else if (language == "english") {
            reader.Language = "english";
            yield return StartCoroutine(LoadPicture(matrix, protocol + Application.dataPath + "/matrix_EN.png"));
            yield return StartCoroutine(LoadPicture(timeline1, protocol + Application.dataPath + "/timeline1_EN.png"));
            yield return StartCoroutine(LoadPicture(timeline2, protocol + Application.dataPath + "/timeline2_EN.png"));
        }

        //matrix size
        if (matrix.image != null) {
            p3MatrixDefaultH = matrix.image.height;
            p3MatrixDefaultW = matrix.image.width;
        } else {
            Debug.Log("matrix GUIContent is null.");
        }

        //timeline size (videos)
        if (timeline1.image != null) {
            p4TimelineDefaultH = timeline1.image.height;
            p4TimelineDefaultW = timeline1.image.width;
        } else {
            Debug.Log("timeline1 GUIContent is null.");
        }

        //timeline size (attack)
        if (timeline2.image != null) {
            p5TimelineDefaultH = timeline2.image.height;
            p5TimelineDefaultW = timeline2.image.width;
        } else {
            Debug.Log("timeline2 GUIContent is null.");
        }
    }

    /// <summary>
    /// Method called to draw the GUI.
    /// </summary>
    private void OnGUI() {
        // While introAlpha is positive the intro is drawn, whatever page or menu state is set.
        if (introAlpha > 0.0f) {
            if (IsGUILoaded()) {
                Color color = GUI.color;
                // Lowers the alpha by fadingSpeed times the fixed time step on every OnGUI call,
                // and Unity can call OnGUI more than once a frame; at speed 1 and a 0.02 s step
                // the fade ends after 50 calls.
                introAlpha -= fadingSpeed * Time.fixedDeltaTime;
                color.a = introAlpha;
                GUI.color = color;
            }

            // Centres the scaled logo on screen, raised by introLogoVerticalOffset; the alpha set
            // above applies to this and every later draw in the pass.
            GUI.Label(new Rect(
                Screen.width / 2f - (logoSize * logoDefaultW) / 2f,
                Screen.height / 2f - (logoSize * logoDefaultH) / 2f - introLogoVerticalOffset,
                logoSize * logoDefaultW,
                logoSize * logoDefaultH), logo);

            float h_logoSYVEDEX = logoSYVEDEXDefaultH * logoSYVEDEXSize;
            float w_logoSYVEDEX = logoSYVEDEXDefaultW * logoSYVEDEXSize;
            float h_logoSOLMELIO = logoSOLMELIODefaultH * logoSOLMELIOSize;
            float w_logoSOLMELIO = logoSOLMELIODefaultW * logoSOLMELIOSize;
            float h_logoBRIVIRIA = logoBRIVIRIADefaultH * logoBRIVIRIASize;
            float w_logoBRIVIRIA = logoBRIVIRIADefaultW * logoBRIVIRIASize;
            // Total width is the three scaled logos plus four paddings: one before each logo and
            // one after the last. Example: scaled widths 100, 120 and 80 with padding 40 give 460.
            float w_intro2 = w_logoSYVEDEX + w_logoSOLMELIO + w_logoBRIVIRIA + logoPadding * 4;
            // Height is the tallest scaled logo plus the text row above the logos.
            float h_intro2 = Mathf.Max(new float[] { h_logoSYVEDEX, h_logoSOLMELIO, h_logoBRIVIRIA }) + introTextHeight;

            // The strip is centred horizontally and rests introBottomMargin above the screen's
            // bottom edge; the group shifts and clips the labels inside it.
            GUI.BeginGroup(new Rect(
                Screen.width / 2f - w_intro2 / 2f,
                Screen.height - h_intro2 - introBottomMargin,
                w_intro2,
                h_intro2));

            GUI.Label(new Rect(0, 0, w_intro2, introTextHeight), reader.GetContent("intro"), textContent);

            // Each logo is centred vertically in the area under the text. Example: text 60,
            // tallest logo 50 and this logo 30 give 60 + 25 - 15 = 70, ten pixels below the text.
            GUI.Label(new Rect(
                logoPadding,
                introTextHeight + (h_intro2 - introTextHeight) / 2f - h_logoSYVEDEX / 2f,
                w_logoSYVEDEX,
                h_logoSYVEDEX), logoSYVEDEX);

            // Each logo's x adds one padding and the widths of the logos before it, matching the
            // four paddings counted in w_intro2.
            GUI.Label(new Rect(
                logoPadding * 2 + w_logoSYVEDEX, 
                introTextHeight + (h_intro2 - introTextHeight) / 2f - h_logoSOLMELIO / 2f,
                w_logoSOLMELIO,
                h_logoSOLMELIO), logoSOLMELIO);

            GUI.Label(new Rect(
                logoPadding * 3 + w_logoSYVEDEX + w_logoSOLMELIO,
                introTextHeight + (h_intro2 - introTextHeight) / 2f - h_logoBRIVIRIA / 2f,
                w_logoBRIVIRIA, 
                h_logoBRIVIRIA), logoBRIVIRIA);            

            GUI.EndGroup();
        } else {
            // Restores full opacity, since the intro fade changed GUI.color.
            Color color = GUI.color;
            color.a = 1.0f;
            GUI.color = color;

            //initialize cursor speed, once.
            if (p4CursorSpeed < 0.5f) {
                p4CursorSpeed = (p4CursorEndPosition - p4CursorStartPosition) / movie1.Duration;
            }

            if (p5CursorSpeed < 0.5f) {
                p5CursorSpeed = (p5CursorEndPosition - p5CursorStartPosition) / movie2.Duration;
            }

            //stop movie when needed
            if (pageNumber != 4 && movie1.IsPlaying) {
                movie1.Stop();
            }

            if (pageNumber != 5 && movie2.IsPlaying) {
                movie2.Stop();
            }

            // The neighbour display stays on only on pages 0 and 2, and states and targets only on
            // pages 0 and 3; page 0 leaves them as they were.
            if (pageNumber != 0 && pageNumber != 2 && environment.DisplayNeighbours) {
                environment.DisplayNeighbours = false;
            }

            if (pageNumber != 0 && pageNumber != 3 && environment.DisplayStates) {
                environment.DisplayStates = false;
            }

            if (pageNumber != 0 && pageNumber != 3 && environment.DisplayTargets) {
                environment.DisplayTargets = false;
            }    

            if (displayMenu) {
                // nbButtons makes the group three buttons high although only two are drawn.
                int nbButtons = 3;
                float w_menu = 400;
                float h_button = 100;
                float h_menu = h_button * nbButtons;

                // The menu group is centred on screen, sized by the button count.
                GUI.BeginGroup(new Rect(
                              Screen.width / 2 - w_menu / 2f,
                              Screen.height / 2 - h_menu / 2f,
                              w_menu,
                              h_menu));

                if (GUI.Button(new Rect(
                    0,
                    0,
                    w_menu,
                    h_button), reader.GetContent("restart"), menuButton)) {
                    // Reloads the scene by name and resets the time scale to normal speed.
                    Application.LoadLevel("Galaxian");
                    Time.timeScale = 1f;
                }

                if (GUI.Button(new Rect(
                    0,
                    h_button,
                    w_menu, h_button), reader.GetContent("close"), menuButton)) {
                    Application.Quit();
                }

                GUI.EndGroup();
            } else if (pageNumber != 0) {
                // The three row heights make the table height; with the defaults 82 + 87 + 115 =
                // 284.
                float h_lines = Line1H + Line2H + Line3H;
                // Inner size is the outer box less its margins; with the defaults 800 - 10 - 10 =
                // 780 wide and 570 - 10 - 75 = 485 high.
                float mainBoxW = mainBoxWidth - rightMargin - leftMargin;
                float mainBoxH = mainBoxHeight - bottomMargin - topMargin;

                // The adjustments are subtracted, so the default vertical adjustment of -20 moves
                // the box 20 pixels down from centre.
                GUI.Box(new Rect(
                    Screen.width / 2f - mainBoxWidth / 2f - horizontalAdjustment,
                    Screen.height / 2f - mainBoxHeight / 2f - verticalAdjustment,
                    mainBoxWidth,
                    mainBoxHeight), string.Empty, box);

                // The inner group starts at the box's corner plus the left and top margins, and
                // every page below draws in its local coordinates.
                GUI.BeginGroup(new Rect(
                    Screen.width / 2f - mainBoxWidth / 2f - horizontalAdjustment + leftMargin,
                    Screen.height / 2f - mainBoxHeight / 2f - verticalAdjustment + topMargin,
                    mainBoxW,
                    mainBoxH));

                switch (pageNumber) {
                    case 1:
                        // Page 1 sits in a nested group pushed down by p1TopGap, so its
                        // coordinates start below that gap.
                        GUI.BeginGroup(new Rect(
                        0,
                        p1TopGap,
                        mainBoxW,
                        mainBoxH - p1TopGap));

                        //texts
                        GUI.Label(new Rect(
                            0,
                            0,
                            p1GalaxianWidth,
                            p1GalaxianHeight),
                            "GALAXIAN",
                            cyanText);

                        // The intro text starts where the title label ends, so the title width
                        // sets its left edge and the two fill one row.
                        GUI.Label(new Rect(
                            p1GalaxianWidth,
                            0,
                            mainBoxW - p1GalaxianWidth,
                            p1Intro1Height),
                            reader.GetContent("p1Intro1"),
                            textContent);      

                        //classRDisplay
                        GUI.BeginGroup(new Rect(
                            0,
                            p1Intro1Height,
                            column1Width,
                            h_lines));

                        GUI.Label(new Rect(
                            0,
                            0,
                            column1Width,
                            Line1H),
                            WhiteFighterPicture,
                            thumbnail);

                        GUI.Label(new Rect(
                            0,
                            Line1H,
                            column1Width,
                            Line2H),
                            WhiteCruiserPicture,
                            thumbnail);

                        // The third row's y is the sum of the first two row heights, so each
                        // column shares the same three row edges.
                        GUI.Label(new Rect(
                            0,
                            Line1H + Line2H,
                            column1Width,
                            Line3H),
                            WhiteSquadPicture,
                            thumbnail);

                        GUI.EndGroup();

                        //classRLegend
                        GUI.BeginGroup(new Rect(
                            column1Width,
                            p1Intro1Height,
                            column2Width,
                            h_lines));

                        GUI.Label(new Rect(
                            0,
                            0,
                            column2Width,
                            Line1H),
                            reader.GetContent("p1WhiteFighter"),
                            textContent);

                        GUI.Label(new Rect(
                            0,
                            Line1H,
                            column2Width,
                            Line2H),
                            reader.GetContent("p1WhiteCruiser"),
                            textContent);

                        GUI.Label(new Rect(
                            0,
                            Line1H + Line2H,
                            column2Width,
                            Line3H),
                            reader.GetContent("p1WhiteSquad"),
                            textContent);

                        GUI.EndGroup();

                        //classBDisplay
                        GUI.BeginGroup(new Rect(
                            column1Width + column2Width,
                            p1Intro1Height,
                            column3Width,
                            h_lines));

                        GUI.Label(new Rect(
                            0,
                            0,
                            column3Width,
                            Line1H),
                            BlackFighterPicture,
                            thumbnail);

                        GUI.Label(new Rect(
                            0,
                            Line1H,
                            column3Width,
                            Line2H),
                            BlackCruiserPicture,
                            thumbnail);

                        GUI.Label(new Rect(
                            0,
                            Line1H + Line2H,
                            column3Width,
                            Line3H),
                            BlackFregatePicture,
                            thumbnail);

                        GUI.EndGroup();

                        //classBLegend
                        GUI.BeginGroup(new Rect(
                            column1Width + column2Width + column3Width,
                            p1Intro1Height,
                            column4Width,
                            h_lines));

                        GUI.Label(new Rect(
                            0,
                            0,
                            column4Width,
                            Line1H),
                            reader.GetContent("p1BlackFighter"),
                            textContent);

                        GUI.Label(new Rect(
                            0,
                            Line1H,
                            column4Width,
                            Line2H),
                            reader.GetContent("p1BlackCruiser"),
                            textContent);

                        GUI.Label(new Rect(
                            0,
                            Line1H + Line2H, 
                            column4Width, 
                            Line3H),
                            reader.GetContent("p1BlackFregate"),
                            textContent);

                        GUI.EndGroup();

                        //other parts
                        GUI.Label(new Rect(
                            0,
                            p1Intro1Height + h_lines,
                            p1IODAWidth,
                            p1IODAHeight),
                            "IODA",
                            cyanText);

                        GUI.Label(new Rect(
                            p1IODAWidth,
                            p1Intro1Height + h_lines,
                            mainBoxW - p1IODAWidth,
                            p1Intro2Height),
                            reader.GetContent("p1Intro2"),
                            textContent);

                        GUI.EndGroup();
                        break;
                    case 2:
                        // Page 2 turns the neighbour display on each pass; leaving the page turns
                        // it off again at the top of OnGUI.
                        if (!environment.DisplayNeighbours)
                        {
                            environment.DisplayNeighbours = true;
                        }

                        // Running y position: each label is placed at hh and hh then grows by that
                        // label's height.
                        float hh = 0f;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            mainBoxW,
                            p2Title1H),
                            reader.GetContent("p2Title1"),
                            orangeText);
                        hh += p2Title1H;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            mainBoxW,
                            p2Content1_1H),
                            reader.GetContent("p2Content1_1"),
                            textContent);
                        hh += p2Content1_1H;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            p2Subtitle1W,
                            p2Subtitle1H),
                            reader.GetContent("p2Subtitle1"),
                            cyanText);

                        // The subtitle and its text share one row, and hh advances by the text's
                        // height alone. Example: after the first block hh is 30 + 60 + 55 = 145.
                        GUI.Label(new Rect(
                            p2Subtitle1W,
                            hh,
                            mainBoxW - p2Subtitle1W,
                            p2Content1_2H),
                            reader.GetContent("p2Content1_2"),
                            textContent);
                        hh += p2Content1_2H;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            mainBoxW,
                            p2Title2H),
                            reader.GetContent("p2Title2"),
                            orangeText);
                        hh += p2Title2H;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            mainBoxW,
                            p2Content2_1H),
                            reader.GetContent("p2Content2_1"),
                            textContent);
                        hh += p2Content2_1H;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            p2Subtitle2W,
                            p2Subtitle2H),
                            reader.GetContent("p2Subtitle2"),
                            cyanText);

                        GUI.Label(new Rect(
                            p2Subtitle2W,
                            hh,
                            mainBoxW - p2Subtitle2W,
                            p2Content2_2H),
                            reader.GetContent("p2Content2_2"),
                            textContent);
                        hh += p2Content2_2H;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            mainBoxW,
                            p2Title3H),
                            reader.GetContent("p2Title3"),
                            orangeText);
                        hh += p2Title3H;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            mainBoxW,
                            p2Content3_1H),
                            reader.GetContent("p2Content3_1"),
                            textContent);
                        hh += p2Content3_1H;

                        GUI.Label(new Rect(
                            0,
                            hh,
                            p2Subtitle3W,
                            p2Subtitle3H),
                            reader.GetContent("p2Subtitle3"),
                            cyanText);

                        GUI.Label(new Rect(
                            p2Subtitle3W,
                            hh,
                            mainBoxW - p2Subtitle3W,
                            p2Content3_2H),
                            reader.GetContent("p2Content3_2"),
                            textContent);
                        hh += p2Content3_2H;
                        
                        break;
                    case 3:
                        // Page 3 shows states and targets, which other pages except 0 switch off.
                        if (!environment.DisplayStates) {
                            environment.DisplayStates = true;
                        }

                        if (!environment.DisplayTargets) {
                            environment.DisplayTargets = true;
                        }

                        GUI.Label(new Rect(0, 0, mainBoxW, p3TitleH), reader.GetContent("p3Title"), orangeText);

                        GUI.Label(new Rect(0, p3TitleH, mainBoxW, p3ContentH), reader.GetContent("p3Content"), textContent);

                        // The matrix size comes from the loaded picture scaled by p3MatrixSize; it
                        // is 0 until SetLanguage has read a picture.
                        float w_matrix = p3MatrixSize * p3MatrixDefaultW;
                        float h_matrix = p3MatrixSize * p3MatrixDefaultH;

                        // Centred horizontally in the inner area under the title and text, with
                        // the legend placed right after its scaled height.
                        GUI.Label(new Rect(
                            mainBoxW / 2f - w_matrix / 2f,
                            p3TitleH + p3ContentH,
                            w_matrix,
                            h_matrix), matrix, matrixStyle);

                        GUI.Label(new Rect(
                            0,
                            p3TitleH + p3ContentH + h_matrix,
                            mainBoxW,
                            p3LegendH), reader.GetContent("p3Legend"), textContent);

                        break;
                    case 4:
                        // The flag keeps a single MoveCursors coroutine running; it is cleared
                        // when that coroutine ends after the page changes.
                        if (!isMoveCursorsRunning)
                        {
                            isMoveCursorsRunning = true;
                            StartCoroutine(MoveCursors());
                        }

                        // MyMovie clears IsPlaying once it reaches its last frame or is stopped,
                        // so this restarts the movie on the next pass and puts the cursor back at
                        // its start, which keeps the two looping together.
                        if (!movie1.IsPlaying)
                        {
                            movie1.Play();

                            p4CursorPosition.x = p4CursorStartPosition;
                        }

                        GUI.Label(new Rect(p4TitlePosition.x, p4TitlePosition.y, p4TitleW, p4TitleH), reader.GetContent("p4Title"), orangeText);

                        GUI.Label(new Rect(p4ContentPosition.x, p4ContentPosition.y, p4ContentW, p4ContentH), reader.GetContent("p4Content"), textContent);

                        // The video is scaled from the frame size Update reads each frame.
                        GUI.Label(new Rect(
                            p4VideoPosition.x, 
                            p4VideoPosition.y,
                            p4VideoDefaultW * p4VideoSize, 
                            p4VideoDefaultH * p4VideoSize), movie1.frame, videoStyle);

                        GUI.Label(new Rect(
                            p4TimelinePosition.x,
                            p4TimelinePosition.y,
                            p4TimelineSize * p4TimelineDefaultW,
                            p4TimelineSize * p4TimelineDefaultH), timeline1);

                        // The cursor is an empty label whose style gives it its colour, moved only
                        // along x by MoveCursors.
                        GUI.Label(new Rect(
                            p4CursorPosition.x,
                            p4CursorPosition.y,
                            p4CursorW,
                            p4CursorH), string.Empty, cursorColor);

                        break;
                    case 5:
                        // Same cursor and movie loop as page 4, with movie2, timeline2 and the
                        // page 5 cursor fields.
                        if (!isMoveCursorsRunning)
                        {
                            isMoveCursorsRunning = true;
                            StartCoroutine(MoveCursors());
                        }

                        if (!movie2.IsPlaying)
                        {
                            movie2.Play();

                            p5CursorPosition.x = p5CursorStartPosition;
                        }

                        GUI.Label(new Rect(p5TitlePosition.x, p5TitlePosition.y, p5TitleW, p5TitleH), reader.GetContent("p5Title"), orangeText);

                        GUI.Label(new Rect(p5ContentPosition.x, p5ContentPosition.y, p5ContentW, p5ContentH), reader.GetContent("p5Content"), textContent);

                        GUI.Label(new Rect(
                            p5VideoPosition.x,
                            p5VideoPosition.y,
                            p5VideoDefaultW * p5VideoSize,
                            p5VideoDefaultH * p5VideoSize), movie2.frame, videoStyle);

                        GUI.Label(new Rect(
                            p5TimelinePosition.x,
                            p5TimelinePosition.y,
                            p5TimelineSize * p5TimelineDefaultW,
                            p5TimelineSize * p5TimelineDefaultH), timeline2);

                        GUI.Label(new Rect(
                            p5CursorPosition.x,
                            p5CursorPosition.y,
                            p5CursorW,
                            p5CursorH), string.Empty, cursorColor);

                        break;
                }

                GUI.EndGroup();

                //Logo
                GUI.Label(new Rect(
                    Screen.width / 2f - (logoDefaultW * logoSize) / 2f + logoHorizontalOffset,
                    Screen.height / 2f - mainBoxHeight / 2f - verticalAdjustment - (logoDefaultH * logoSize) / 2f + logoVerticalOffset,
                    logoDefaultW * logoSize,
                    logoDefaultH * logoSize), logo);
            }
        }
    }

    /// <summary>
    /// Is all the UI loaded?
    /// </summary>
    /// <returns>True if everything's is loaded, false otherwise</returns>
    public bool IsGUILoaded() {
        // Both movies must have finished loading, which also means their frame images exist, and
        // at least logoMinimumDisplayDuration seconds must have passed since the game started.
        return movie1.IsLoaded && movie2.IsLoaded
            && Time.time > logoMinimumDisplayDuration;
    }

    /// <summary>
    /// Move the cursors incrementaly
    /// </summary>
    private IEnumerator MoveCursors() {
        // The page current when the coroutine starts picks which cursor moves; a later page change
        // ends the loop instead of switching cursors.
        if (pageNumber == 4)
        {
            while (pageNumber == 4)
            {
                // Moves by speed times frame time. Example: at 98.5 px/s over 6 s the cursor
                // travels 591 px, from 96 to 687.
                p4CursorPosition.x += p4CursorSpeed * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }
        else if (pageNumber == 5)
        {
            while (pageNumber == 5)
            {
                p5CursorPosition.x += p5CursorSpeed * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        // Cleared only when the page has changed, so OnGUI can start a new run on the next visit
        // to page 4 or 5.
        isMoveCursorsRunning = false;
    }
}
