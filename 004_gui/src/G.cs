/*
 * Holds the application's global state: version constants, mode flags, callbacks, the current
 * CCode and one shared instance of each dialog form. Init sets up the drawing settings,
 * expressions, shapes, start file, controls, image panel, coder and version switch in a fixed
 * order, then creates the forms. AutoRunMode stops Init after the flash, image-edit and simulation
 * forms. Close shuts down the ESP8266 layer and, outside AutoRunMode, the music form. Other code
 * reaches the forms through these fields, so each one stays null until Init has got past the line
 * that creates it.
 */
using System;
using System.Windows.Forms;
using c_MIDI;
using n_CCode;
using n_CodeOutForm;
using n_CodeViewForm;
using n_ControlSetForm;
using n_DescriptionForm;
using n_EnginePair;
using n_ESP8266;
using n_EXP;
using n_ExampleForm;
using n_extendEXPForm;
using n_FlashForm;
using n_FontForm;
using n_GUIcoder;
using n_GUIset;
using n_ImagePanel;
using n_ImagePanelSetForm;
using n_KeyboardForm;
using n_LatticeForm;
using n_LD3320Form;
using n_ModuleLibPanel;
using n_MusicForm;
using n_NoteForm;
using n_PassForm;
using n_protocolEXPForm;
using n_PushForm;
using n_scommonEXPForm;
using n_ScreenForm;
using n_ScreenSetForm;
using n_ServiceForm;
using n_SG_MyControl;
using n_Shape;
using n_SimForm;
using n_SimLocateForm;
using n_SpriteSetForm;
using n_StartFile;
using n_TextForm;
using n_timeEXPForm;
using n_UserFuncEXPForm;
using n_USetForm;
using n_YSelectForm;

public static class G
{
    /// <summary>
    /// Optional progress callback. Init checks it for null before each call and uses it to report
    /// the module library load, then sends a newline when the load is done.
    /// </summary>
    public static G.deleInitMes InitMes;

    public static G.deleSystemError SystemError;

    public const string Version = "3.2.0224";

    public const string VersionShow = "3.2";

    public const string VersionMessage = "2019.2.24";

    /// <summary>
    /// Must be set before Init. When true, Init returns right after creating FlashBox, BitmapBox
    /// and SimBox, so every form field below those stays null, and Close skips MusicBox.
    /// </summary>
    public static bool AutoRunMode;

    public static FlashForm FlashBox;

    public static TextForm TextBox;

    public static NoteForm NoteBox;
    public static scommonEXPForm commonEXPBox;
    public static extendEXPForm extendEXPBox;

    public static timeEXPForm timeEXPBox;

    public static protocolEXPForm protocolEXPBox;

    public static UserFuncEXPForm UserFuncEXPBox;

    public static DescriptionForm DescriptionBox;

    public static ExampleForm ExampleBox;

    public static ControlSetForm ControlSetBox;

    public static ImagePanelSetForm ImagePanelSetBox;

    public static SpriteSetForm SpriteSetBox;

    public static YSelectForm YSelectBox;

    public static KeyboardForm KeyboardBox;

    public static MusicForm MusicBox;

    public static n_ImageEditForm.ImageEditForm BitmapBox;

    public static LatticeForm LatticeBox;

    public static FontForm FontBox;

    public static CodeForm CodeBox;

    public static SimLocateForm SimLocateBox;

    public static LD3320Form LD3320Box;

    public static USetForm USetBox;

    public static SimForm SimBox;

    public static CodeViewForm CodeViewBox;

    public static PassForm PassBox;

    public static ServiceForm ServiceBox;

    public static ScreenForm ScreenBox;

    public static ScreenSetForm ScreenSetBox;

    public static PushForm PushBox;

    public static ImagePanel CGPanel;

    public static bool SimulateMode;

    public static bool DebugMode;

    /// <summary>
    /// Backing field for the ccode property. The property reads and writes it directly, with no
    /// checks.
    /// </summary>
    private static CCode v_ccode;

    public static G.D_MyRefresh MyRefresh;

    public static bool Donsok = false;

    public static CCode ccode
    {
        get
        {
            return G.v_ccode;
        }
        set
        {
            G.v_ccode = value;
        }
    }

    /// <summary>
    /// Order matters here: GUIset.Init must run before Shape.Init, because Shape builds a pen from
    /// GUIset.myBackColor. Any exception is caught and shown in a message box, and Init then
    /// returns normally, leaving every later field unassigned.
    /// </summary>
    public static void Init()
    {
        try
        {
            // Both modes start off on every Init, whatever they were set to before.
            G.SimulateMode = false; 
            G.DebugMode = false;
            GUIset.Init();
            EXP.Init();
            Shape.Init();
            StartFile.Init();
            MyControl.Init();
            MyControl.EditEnable = true;
            ImagePanel.Init();
            GUIcoder.Init();
            VersionSwitch.Init();
            G.FlashBox = new FlashForm();
            G.BitmapBox = new n_ImageEditForm.ImageEditForm(null);
            G.BitmapBox.SingleMode = false;
            G.SimBox = new SimForm();
            // In auto-run mode only the three forms above are needed, so the rest of the UI and
            // the module library are not built.
            if (G.AutoRunMode)
            {
                return;
            }
            G.TextBox = new TextForm();
            G.commonEXPBox = new scommonEXPForm();
            G.timeEXPBox = new timeEXPForm();
            G.protocolEXPBox = new protocolEXPForm();
            G.extendEXPBox = new extendEXPForm();
            G.UserFuncEXPBox = new UserFuncEXPForm();
            G.DescriptionBox = new DescriptionForm();
            G.ExampleBox = new ExampleForm();
            G.ControlSetBox = new ControlSetForm();
            G.ImagePanelSetBox = new ImagePanelSetForm();
            G.SpriteSetBox = new SpriteSetForm();
            G.YSelectBox = new YSelectForm();
            G.KeyboardBox = new KeyboardForm();
            G.MusicBox = new MusicForm(null,false);
            G.LatticeBox = new LatticeForm();
            G.FontBox = new FontForm();
            G.SimLocateBox = new SimLocateForm();
            G.LD3320Box = new LD3320Form();
            G.USetBox = new USetForm();
            G.CodeBox = new CodeForm();
            G.NoteBox = new NoteForm();
            G.CodeViewBox = new CodeViewForm();
            G.PassBox = new PassForm();
            G.ScreenBox = new ScreenForm();
            G.ScreenSetBox = new ScreenSetForm();
            EnginePair.Init();
            ESP8266.Init();
            Music.SetTimbre(5, 113);
            Music.SetTimbre(6, 121);
            // InitMes is optional, so each call is guarded; it reports the start of the module
            // library load.
            if (G.InitMes != null)
            {
                G.InitMes("加载模块库  ");
            }
            MyModuleLibPanel.Init();
            if (G.InitMes != null)
            {
                G.InitMes("\n");
            }
            // PushBox is created only after the module library has loaded, so it is null if that
            // load throws.
            G.PushBox = new PushForm();
        }
        catch (Exception ex)
        {
            // The full exception text, including the stack trace, is shown to the user instead of
            // being thrown on.
            MessageBox.Show(ex.ToString());
        }
    }

    /// <summary>
    /// ESP8266.MyClose is outside the try, so its exceptions reach the caller. Errors from
    /// MusicBox.Quit are swallowed. The AutoRunMode check is needed because Init never creates
    /// MusicBox in that mode.
    /// </summary>
    public static void Close()
    {
        ESP8266.MyClose();
        try
        {
            if (!G.AutoRunMode)
            {
                G.MusicBox.Quit();
            }
        }
        catch
        {
        }
    }

    public delegate void deleInitMes(string Mes);

    public delegate void deleSystemError(string FileName, string ErrorMes);

    public delegate void D_MyRefresh();
}
