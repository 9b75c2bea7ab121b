/*
 * Fetches a four-period weather forecast over HTTP and writes it into registry values for a
 * home-screen plugin to show. The constructor registers the subs, allocates the shared arrays and
 * runs __main_app_start. That calls load, update, parse and save in that order, and each step
 * relies on state left by the one before. Load creates the registry object and clears the Updated
 * flag; update reads config.txt and fills var__main_temp with the response text; parse slices that
 * text into var__main_weather; save turns each of the four rows into Russian display strings and
 * image paths under Page1 to Page4, then sets Updated to 1. Errors after the first step of update
 * or parse go through a re-entry scheme built on localVars, and the other subs report through
 * ShowError.
 */
namespace Dbasic { using System; using System.Drawing; using System.Collections; using System.Windows.Forms; using System.Runtime.InteropServices; using System.IO; using HTTP; using Dbasic; using System.Text; public class b4p{
#region b4p globals
public const double fixX = 1;
public const double fixY = 1;
public Dbasic.EnhancedControls.CEnhancedForm mainForm;
public Dbasic.EnhancedControls.CEnhancedForm shownForm;
/// <summary>
/// Every number parse and format in this class uses this culture, so decimals use "." and the
/// day-of-week names produced in __main_save are English.
/// </summary>
public static System.Globalization.CultureInfo cul = new System.Globalization.CultureInfo("en-US",false);
public Dbasic.EnhancedControls.CEnhancedObject CEnhancedObject;
public System.Collections.CaseInsensitiveComparer caseNotCompare;
public System.Collections.Comparer caseCompare;
public CCompareNumbers numbersCompare;
public Color transColor = Color.Violet;
public SolidBrush foreBrush = new SolidBrush(Color.Violet);
/// <summary>
/// Maps each sub name to its parameterless delegate; initialize fills it, and Hashtable.Add throws
/// if a name is registered twice.
/// </summary>
public Hashtable htSubs = new Hashtable();
/// <summary>
/// Maps runtime object names such as "__main_request" to their instances; ShowError and
/// CloseProgram walk it to find timers, forms and disposables.
/// </summary>
public CHtControls htControls = new CHtControls();
public System.Text.ASCIIEncoding ae = new System.Text.ASCIIEncoding();
public string sender = "";
/// <summary>
/// Holds open readers by name only while they are in use; __main_update adds, reads, closes and
/// removes its entry in one pass.
/// </summary>
public Hashtable htStreams = new Hashtable();
Random rnd = new Random();
/// <summary>
/// Once set, ShowError returns true at once without a dialog.
/// </summary>
public bool quitFlag;
Other Other;
/// <summary>
/// One snapshot array shared by __main_parse and __main_update for their re-entry after an error;
/// each failure overwrites it with that sub's locals in a fixed order.
/// </summary>
string[] localVars;
public static double scaleX = 1;
public static double scaleY = 1;
public static bool autoScale = false;
public string dateFormat;
public string timeFormat;
public string b4pdir;
public static string cPPC;
public System.Threading.Thread tdRunning;
public System.Exception lastError;
string[] var__main_args;
HTTP.WebRequest __main_request;
HTTP.WebResponse __main_response;
Registry.Registry __main_registry;
/// <summary>
/// Rows 0 to 3 are forecast periods and columns 0 to 12 are parsed fields; columns 0 and 1 (point
/// name and point date) are filled only in row 0.
/// </summary>
string[,] var__main_weather;
string[] var__main_month;
/// <summary>
/// Nonzero while __main_parse is re-entering after an exception; it holds the errState value at the
/// time of the failure.
/// </summary>
int err__main_parse;
int err__main_update;
/// <summary>
/// First holds the whole response text, then is cut down step by step by __main_parse as it
/// consumes each block.
/// </summary>
string var__main_temp = "";
/// <summary>
/// Read from config.txt as a template; __main_save swaps its placeholders for row-0 values before
/// storing it.
/// </summary>
string var__main_pluginlabel = "";
/// <summary>
/// Folder segment inserted into every image path that __main_save writes.
/// </summary>
string var__main_skinname = "";
#endregion
/// <summary>
/// Entry point; all the work runs inside the constructor.
/// </summary>
private static void Main(string[] args)
{
    new b4p(args);
}
public b4p(string[] args)
{
    // Any exception thrown before a sub catches it ends up in the single error box at the bottom.
    try{
        CEnhancedObject = new Dbasic.EnhancedControls.CEnhancedObject(this);
        Other = new Other(this);
        dateFormat = "MM/dd/yyyy";
        timeFormat = "HH:mm";
        tdRunning = System.Threading.Thread.CurrentThread;
        // CodeBase is a URI, so the directory still carries a "file:" prefix that the branches
        // below remove.
        b4pdir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
        cPPC = "true";
        // The backslash form loses its 6 prefix characters; it counts as a device only when the
        // platform is WinCE.
        if (b4pdir.StartsWith(@"file:\"))
        {
            b4pdir = b4pdir.Remove(0,6);
            if (Environment.OSVersion.Platform != PlatformID.WinCE)
                cPPC = "false";
        }
        else if (b4pdir.StartsWith("file:/"))
        {
            // The forward-slash form loses 5 prefix characters and always counts as a desktop run.
            b4pdir = b4pdir.Remove(0,5);
            cPPC = "false";
        }
        #region Main Sub
        // initialize must run before the subs so htSubs is filled, and _globals must run before
        // __main_app_start because parse and save index the arrays it creates.
        var__main_args = args;
        initialize();
        _globals();
        __main_app_start();
        // Nothing in this file assigns shownForm, so unless other code does, the program ends
        // after the four subs without a message loop.
        if (shownForm != null)
            Application.Run(shownForm);
        #endregion
    }
    catch(Exception e){MessageBox.Show("Error loading program.\n"+ e.Message, "Basic4ppc", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);}
}
/// <summary>
/// Hands the event hookup to the control itself when it implements IEnhancedControl; otherwise
/// CEnhancedObject records it together with the control name.
/// </summary>
private void AddRuntimeEvent(string name, string eventName, string subName)
{
    if(htControls[name] is IEnhancedControl){
        ((IEnhancedControl)htControls[name]).AddRunTimeEvent(eventName, subName);
        return;
    }
    CEnhancedObject.AddRunTimeEvent(htControls[name], name, eventName, subName);
}
///globals
private string _globals(){
// Four forecast rows by thirteen fields; the first dimension must match the 0..3 loops in parse
// and save.
var__main_weather = new string[4,13];
var__main_month = new string[12];
// This replaces the empty array from the previous line; entries are Russian genitive month names,
// each with a leading space so they follow the day number directly.
var__main_month = new string[]{" января"," февраля"," марта"," апреля"," мая"," июня"," июля"," августа"," сентября"," октября"," ноября"," декабря"};
return "";}
///__main_parse
private string __main_parse(){
string var__main_row = "";string var__main_start = "";string var__main_dateEnd = "";string var__main_end = "";string var__main_dateStart = "";int errState = 0; try{
// On re-entry the locals come back from localVars in the order they were saved. When errState was
// 1, the flag is cleared and the sub returns at once, so a failed parse stops silently and leaves
// any rows already filled.
if (err__main_parse > 0){ var__main_dateStart = localVars[4]; var__main_end = localVars[3]; var__main_dateEnd = localVars[2]; var__main_start = localVars[1]; var__main_row = localVars[0]; if (err__main_parse == 1){err__main_parse = 0; return "";}}
errState = 1;
// Indexes are kept as culture-formatted strings and parsed back each time they are used; an empty
// string would count as 0.
var__main_start = var__main_temp.IndexOf("<point_name_trim>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</point_name_trim>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[0,0] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+17), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-17));
var__main_dateStart = var__main_temp.IndexOf("<point_date_time>",(int)(var__main_end == "" ? 0 : double.Parse(var__main_end,cul))).ToString(cul);
var__main_dateEnd = var__main_temp.IndexOf("</point_date_time>",(int)(var__main_dateStart == "" ? 0 : double.Parse(var__main_dateStart,cul))).ToString(cul);
var__main_weather[0,1] = Other.SubString(var__main_temp,(int)((var__main_dateStart == "" ? 0 : double.Parse(var__main_dateStart,cul))+17), (int)((var__main_dateEnd == "" ? 0 : double.Parse(var__main_dateEnd,cul))-(var__main_dateStart == "" ? 0 : double.Parse(var__main_dateStart,cul))-17));
// Drops the header so that the per-row searches below, which start at index 0, only see the
// forecast blocks.
var__main_temp = Other.SubString(var__main_temp, var__main_temp.IndexOf("<time_step>",0), (var__main_temp.Length-var__main_temp.IndexOf("<time_step>",0)+1));
var__main_row = "0";
// The loop is driven by counter, while var__main_row mirrors it as a string so that the row index
// survives in localVars if an exception occurs.
for(double counter = double.Parse(var__main_row,cul); counter <= 3; ){
int row = (int)(var__main_row == "" ? 0 : double.Parse(var__main_row,cul));
var__main_start = var__main_temp.IndexOf("<datetime>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</datetime>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,2] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+10), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-10));
var__main_start = var__main_temp.IndexOf("<HHii>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</HHii>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,3] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+6), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-6));
var__main_start = var__main_temp.IndexOf("<cloud_cover>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</cloud_cover>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,4] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+13), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-13));
var__main_start = var__main_temp.IndexOf("<precipitation>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</precipitation>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,5] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+15), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-15));
var__main_start = var__main_temp.IndexOf("<pressure>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</pressure>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,6] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+10), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-10));
var__main_start = var__main_temp.IndexOf("<temperature>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</temperature>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,7] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+13), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-13));
var__main_start = var__main_temp.IndexOf("<humidity>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</humidity>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,8] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+10), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-10));
var__main_start = var__main_temp.IndexOf("<wind_direction>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</wind_direction>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,9] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+16), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-16));
var__main_start = var__main_temp.IndexOf("<wind_velocity>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</wind_velocity>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,10] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+15), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-15));
var__main_start = var__main_temp.IndexOf("<falls>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</falls>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,11] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+7), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-7));
var__main_start = var__main_temp.IndexOf("<drops>",0).ToString(cul);
var__main_end = var__main_temp.IndexOf("</drops>",(int)(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))).ToString(cul);
var__main_weather[row,12] = Other.SubString(var__main_temp,(int)((var__main_start == "" ? 0 : double.Parse(var__main_start,cul))+7), (int)((var__main_end == "" ? 0 : double.Parse(var__main_end,cul))-(var__main_start == "" ? 0 : double.Parse(var__main_start,cul))-7));
// Cuts var__main_temp at the first "</timestep>" found from index 5, so the searches from 0 in the
// next pass begin at that point.
var__main_temp = Other.SubString(var__main_temp, var__main_temp.IndexOf("</timestep>",5), (var__main_temp.Length-var__main_temp.IndexOf("</timestep>",5)+1));
counter = counter + 1;
var__main_row = counter.ToString(cul);
}
return "";
}catch(Exception dbasicError){if(errState>0){
lastError = dbasicError;
err__main_parse = errState;
localVars = new string[5]{var__main_row, var__main_start, var__main_dateEnd, var__main_end, var__main_dateStart}; return __main_parse();
}else{ShowError(dbasicError,"__main_parse");return "";}}}
///__main_app_start
private string __main_app_start(){try{
// The order matters: load creates __main_registry, which save writes to; update fills
// var__main_temp for parse; parse fills var__main_weather for save.
__main_load();
__main_update();
__main_parse();
__main_save();
return "";}catch(Exception dbasicError){ShowError(dbasicError,"__main_app_start");return "";}}
///__main_update
private string __main_update(){string var__main_url = "";string var__main_id = "";string var__main_country = "";string var__main_config = "";int errState = 0; try{
// Same re-entry scheme as __main_parse: after a failure the flag is 1, so the sub restores its
// locals and returns "" without a dialog, leaving var__main_temp as it was.
if (err__main_update > 0){ var__main_config = localVars[3]; var__main_country = localVars[2]; var__main_id = localVars[1]; var__main_url = localVars[0]; if (err__main_update == 1){err__main_update = 0; return "";}}
errState = 1;
Cursor.Current = bool.Parse("true".ToLower(cul)) ? Cursors.WaitCursor : Cursors.Default;
// Hashtable.Add throws if "_main_c1" is still present; with errState already 1, that leads into
// the silent re-entry path.
htStreams.Add("_main_c1", new CStreamReader(Path.Combine(b4pdir,@"config.txt"),Encoding.UTF8));
var__main_config = ((StreamReader)htStreams["_main_c1"]).ReadToEnd();
if (htStreams.Contains("_main_c1")) {
((IStream)htStreams["_main_c1"]).Close();
htStreams.Remove("_main_c1");
GC.Collect();}
// Country is taken as exactly the 2 characters after "Country=" (8 characters); the other keys run
// from after "ID=" (3), "Name=" (5) or "PluginLabel=" (12) up to the next ";".
var__main_country = ""+(Other.SubString(var__main_config,((var__main_config.IndexOf("Country=",0) + 8)), 2));
var__main_id = ""+(Other.SubString(var__main_config,((var__main_config.IndexOf("ID=",0) + 3)), (var__main_config.IndexOf(";",(var__main_config.IndexOf("ID=",0) + 3))-(var__main_config.IndexOf("ID=",0) + 3))));
var__main_skinname = ""+(Other.SubString(var__main_config,((var__main_config.IndexOf("Name=",0) + 5)), (var__main_config.IndexOf(";",(var__main_config.IndexOf("Name=",0) + 5))-(var__main_config.IndexOf("Name=",0) + 5))));
var__main_pluginlabel = ""+(Other.SubString(var__main_config,((var__main_config.IndexOf("PluginLabel=",0) + 12)), (var__main_config.IndexOf(";",(var__main_config.IndexOf("PluginLabel=",0) + 12))-(var__main_config.IndexOf("PluginLabel=",0) + 12))));
var__main_url = ""+("http://rp5."+(var__main_country == "" ? "" : var__main_country)+"/xml/"+(var__main_id == "" ? "" : var__main_id)+"/ru");
// Before an object is replaced, its old entry in htShemotAzamim is removed so that map does not
// keep a stale object under the same name; the same pattern is used for the response and the
// registry objects.
if(htControls["__main_request"] != null){CEnhancedObject.htShemotAzamim.Remove(htControls["__main_request"]);}
__main_request = new HTTP.WebRequest((var__main_url == "" ? "" : var__main_url));
htControls["__main_request"] = __main_request;
CEnhancedObject.htShemotAzamim[__main_request] = "__main_request";
// Timeout value in milliseconds, as the library uses it.
__main_request.TimeOut = (int)(30000);
if(htControls["__main_response"] != null){CEnhancedObject.htShemotAzamim.Remove(htControls["__main_response"]);}
// The argument is passed to the response object and used by GetString below when it reads the
// body.
__main_response = new HTTP.WebResponse(1251);
htControls["__main_response"] = __main_response;
CEnhancedObject.htShemotAzamim[__main_response] = "__main_response";
__main_response.Value = __main_request.GetResponse();
var__main_temp = ""+(__main_response.GetString());
__main_response.Close();
// bool.Parse("false") selects the default cursor, undoing the wait cursor set at the start. On an
// exception the wait cursor is not reset here.
Cursor.Current = bool.Parse("false".ToLower(cul)) ? Cursors.WaitCursor : Cursors.Default;
return "";
}catch(Exception dbasicError){if(errState>0){
lastError = dbasicError;
err__main_update = errState;
localVars = new string[4]{var__main_url, var__main_id, var__main_country, var__main_config}; return __main_update();
}else{ShowError(dbasicError,"__main_update");return "";}}}
///__main_load
private string __main_load(){try{
if(htControls["__main_registry"] != null){CEnhancedObject.htShemotAzamim.Remove(htControls["__main_registry"]);}
__main_registry = new Registry.Registry();
htControls["__main_registry"] = __main_registry;
CEnhancedObject.htShemotAzamim[__main_registry] = "__main_registry";
__main_registry.RootKey(0x80000002u);// HKEY_LOCAL_MACHINE
__main_registry.SetDWordValue("Software\\Microsoft\\CHome\\rp5weather","Updated",(int)(0));
return "";}catch(Exception dbasicError){ShowError(dbasicError,"__main_load");return "";}}
///__main_save
private string __main_save(){
string var__main_row = "";string var__main_dayNight = "";string var__main_cloudImage = "";string var__main_fallsImage = "";string var__main_sign = "";string var__main_dayNightText = "";string var__main_dayName = "";string var__main_dayNumber = "";string var__main_monthName = "";string var__main_fallsText = "";string var__main_cloudText = "";string var__main_ticks = ""; try{
var__main_row = "0";
for(double counter = double.Parse(var__main_row,cul); counter <= 3; ){
int row = (int)(var__main_row == "" ? 0 : double.Parse(var__main_row,cul));
// Page numbers are 1-based: row 0 writes to Page1 and row 3 to Page4.
string page = ((var__main_row == "" ? 0 : double.Parse(var__main_row,cul))+1).ToString(cul);
string hourText = (var__main_weather[row,3] == null ? "" : var__main_weather[row,3]);
// The first two characters of the HHii value give the hour; for example "07..." is below 10, so
// the row counts as night ("n") and "19..." counts as day ("d").
if(double.Parse(Other.SubString(hourText, 0, 2), cul) < 10){
var__main_dayNight = "n";
}else{var__main_dayNight = "d";
}
string cloudValue = var__main_weather[row,4];
// A missing or empty cloud cover counts as 0.
double cloud = (cloudValue == null ? 0 : double.Parse(cloudValue == "" ? "0" : cloudValue, cul));
// Four bands of 25: for example, cloud 40 selects image "2", so the path ends in "2n.png" or
// "2d.png" depending on day or night.
if(cloud < 25){
var__main_cloudImage = "1";
}else if(cloud >= 25 && cloud < 50){
var__main_cloudImage = "2";
}else if(cloud >= 50 && cloud < 75){
var__main_cloudImage = "3";
}else if(cloud >= 75){
var__main_cloudImage = "4";
}
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"img1","\\Program Files\\Selrovel\\rp5weather\\"+var__main_skinname+"\\"+var__main_cloudImage+var__main_dayNight+".png");
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"img1","\\Program Files\\Selrovel\\rp5weather\\"+var__main_skinname+"\\"+var__main_cloudImage+var__main_dayNight+".png");
string fallsCode = (var__main_weather[row,11] == null ? "" : var__main_weather[row,11]);
string fallsPrefix = "";
// LCompareEqual treats an empty left side as equal to "0", so a missing falls value selects the
// "clear" image.
if(LCompareEqual(fallsCode, "0")){
var__main_fallsImage = "clear";
}else if(LCompareEqual(fallsCode, "1")){
fallsPrefix = "d";
}else if(LCompareEqual(fallsCode, "2")){
fallsPrefix = "ds";
}else if(LCompareEqual(fallsCode, "3")){
fallsPrefix = "s";
}
if(fallsPrefix != ""){
string dropsValue = var__main_weather[row,12];
double drops = (dropsValue == null ? 0 : double.Parse(dropsValue == "" ? "0" : dropsValue, cul));
// The drop count picks an intensity suffix: for example, falls code 2 with drops 4 gives "ds2". A
// value above 2 and below 3 matches no branch, so var__main_fallsImage keeps the value from the
// previous row.
if(drops <= 2){
var__main_fallsImage = fallsPrefix+"1";
}else if(drops >= 3 && drops <= 5){
var__main_fallsImage = fallsPrefix+"2";
}else if(drops > 5){
var__main_fallsImage = fallsPrefix+"3";
}
}
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"img2","\\Program Files\\Selrovel\\rp5weather\\"+var__main_skinname+"\\"+var__main_fallsImage+".png");
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"img2","\\Program Files\\Selrovel\\rp5weather\\"+var__main_skinname+"\\"+var__main_fallsImage+".png");
string temperature = (var__main_weather[row,7] == null ? "" : var__main_weather[row,7]);
// A "+" is added only when there is no minus sign, so "5" is shown as "+5" and "-3" stays "-3".
if(temperature.IndexOf("-",0) == -1){
var__main_sign = "+";
}else{
var__main_sign = "";
}
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"temperature",var__main_sign+temperature+" "+Convert.ToChar(176)+"C");
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"temperature",var__main_sign+temperature+" "+Convert.ToChar(176)+"C");
if(double.Parse(Other.SubString(hourText, 0, 2), cul) < 10){
var__main_dayNightText = "Ночь";
}else{var__main_dayNightText = "День";
}
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"dn",var__main_dayNightText);
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"dn",var__main_dayNightText);
// Becomes "yyyy-M-dd" after the lowercase and replace steps; it is the pattern used to parse the
// date part before the first space.
dateFormat = ("yyyy-m-dd".ToLower(cul).Replace("m","M"));
string dateText = (var__main_weather[row,2] == null ? "" : var__main_weather[row,2]);
// The parse result is turned into a string and later used as a tick count for the DateTime
// constructor.
var__main_ticks = Other.DateTimeParse(Other.SubString(dateText, 0, dateText.IndexOf(" ",0)), dateFormat).ToString(cul);
dateFormat = ("dddd".ToLower(cul).Replace("m","M"));
// Formatting with "dddd" under en-US gives English day names, which the chain below maps to
// Russian.
string dayOfWeek = new DateTime((long)(var__main_ticks == "" ? 0 : double.Parse(var__main_ticks,cul))).ToString(dateFormat, cul);
if(dayOfWeek == "Monday"){
var__main_dayName = "Понедельник";
}else if(dayOfWeek == "Tuesday"){
var__main_dayName = "Вторник";
}else if(dayOfWeek == "Wednesday"){
var__main_dayName = "Среда";
}else if(dayOfWeek == "Thursday"){
var__main_dayName = "Четверг";
}else if(dayOfWeek == "Friday"){
var__main_dayName = "Пятница";
}else if(dayOfWeek == "Saturday"){
var__main_dayName = "Суббота";
}else if(dayOfWeek == "Sunday"){
var__main_dayName = "Воскресенье";
}
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"day",var__main_dayName);
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"day",var__main_dayName);
// The day number is the two characters just before the first space in the datetime text.
var__main_dayNumber = Other.SubString(dateText, dateText.IndexOf(" ",0)-2, 2);
// Takes 2 characters at offset 5 and strips any "-", so both a two-digit month and a one-digit
// month followed by "-" give the month number. That number minus 1 indexes var__main_month, so a
// value outside 1 to 12 throws.
string monthName = var__main_month[(int)(double.Parse(Other.SubString(dateText, 5, 2).Replace("-",""), cul)-1)];
var__main_monthName = (monthName == null ? "" : monthName);
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"datetime",var__main_dayNumber+var__main_monthName);
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"datetime",var__main_dayNumber+var__main_monthName);
// A code outside "0" to "3" leaves var__main_fallsText with the previous row's value.
if(LCompareEqual(fallsCode, "0")){
var__main_fallsText = "Без осадков";
}else if(LCompareEqual(fallsCode, "1")){
var__main_fallsText = "Дождь";
}else if(LCompareEqual(fallsCode, "2")){
var__main_fallsText = "Дождь со снегом";
}else if(LCompareEqual(fallsCode, "3")){
var__main_fallsText = "Снег";
}
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"falls",var__main_fallsText);
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"falls",var__main_fallsText);
// The text uses six bands, unlike the four image bands; for example, cloud 40 gives the third text
// with image "2". A negative value matches no branch and keeps the previous text.
if(cloud >= 0 && cloud < 10){
var__main_cloudText = "Ясно";
}else if(cloud >= 10 && cloud < 30){
var__main_cloudText = "Небольшая облачность";
}else if(cloud >= 30 && cloud < 50){
var__main_cloudText = "Переменная облачность";
}else if(cloud >= 50 && cloud < 70){
var__main_cloudText = "Облачно с прояснениями";
}else if(cloud >= 70 && cloud < 90){
var__main_cloudText = "Значительная облачность";
}else if(cloud >= 90){
var__main_cloudText = "Пасмурная погода";
}
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"cloud_cover",var__main_cloudText);
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"cloud_cover",var__main_cloudText);
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\Page"+page,"wind",(var__main_weather[row,9] == null ? "" : var__main_weather[row,9]));
__main_registry.SetStringValue("Security\\CHome\\DefaultSettings\\rp5weather\\Page"+page,"wind",(var__main_weather[row,9] == null ? "" : var__main_weather[row,9]));
counter = counter + 1;
var__main_row = counter.ToString(cul);
}
// Placeholders are replaced with row-0 values. String.Replace is case-sensitive, so "%HH" and "%h"
// do not clash.
var__main_pluginlabel = var__main_pluginlabel.Replace("%pn",var__main_weather[0,0]);
var__main_pluginlabel = var__main_pluginlabel.Replace("%HH",var__main_weather[0,3]);
var__main_pluginlabel = var__main_pluginlabel.Replace("%cc",var__main_weather[0,4]);
var__main_pluginlabel = var__main_pluginlabel.Replace("%pc",var__main_weather[0,5]);
var__main_pluginlabel = var__main_pluginlabel.Replace("%ps",var__main_weather[0,6]);
// "%rt" is filled with the current local time in timeFormat instead of a parsed field.
var__main_pluginlabel = var__main_pluginlabel.Replace("%rt",System.DateTime.Now.ToString(timeFormat, cul));
var__main_pluginlabel = var__main_pluginlabel.Replace("%t",var__main_weather[0,7]);
var__main_pluginlabel = var__main_pluginlabel.Replace("%h",var__main_weather[0,8]);
var__main_pluginlabel = var__main_pluginlabel.Replace("%wd",var__main_weather[0,9]);
var__main_pluginlabel = var__main_pluginlabel.Replace("%wv",var__main_weather[0,10]);
__main_registry.SetStringValue("Software\\Microsoft\\CHome\\rp5weather\\CondensedPage","PluginLabel",var__main_pluginlabel);
// Set only after every page and the label have been written.
__main_registry.SetDWordValue("Software\\Microsoft\\CHome\\rp5weather","Updated",(int)(1));
return "";
}catch(Exception dbasicError){ShowError(dbasicError,"__main_save");return "";}}
#region Constructors
void initialize(){ 
// Names must be unique because Hashtable.Add throws on duplicates; the constructor calls this only
// once.
htSubs.Add("__main_save",new del0(__main_save));
htSubs.Add("__main_load",new del0(__main_load));
htSubs.Add("__main_update",new del0(__main_update));
htSubs.Add("__main_app_start",new del0(__main_app_start));
htSubs.Add("__main_parse",new del0(__main_parse));
}
#endregion
public delegate string del0();
public delegate string del1(string a);
public delegate string del2(string a,string b);
public delegate string del3(string a,string b,string c);
/// <summary>
/// Treats "" and "0" as equal in both directions; any other pair is compared as ordinary strings.
/// </summary>
public bool CompareEqual(string lSide, string rSide)
{
    if((lSide == "" && rSide == "0")||(lSide == "0" && rSide == ""))
        return true;
    return lSide == rSide;
}
/// <summary>
/// One-sided form: only an empty left side matches "0"; a left side of "0" does not match an empty
/// right side.
/// </summary>
public bool LCompareEqual(string lSide, string rSide)
{
    if(lSide == "" && rSide == "0")
        return true;
    return lSide == rSide;
}
/// <summary>
/// Mirror of LCompareEqual: only a left side of "0" matches an empty right side.
/// </summary>
public bool RCompareEqual(string lSide, string rSide)
{
    if(lSide == "0" && rSide == "")
        return true;
    return lSide == rSide;
}
/// <summary>
/// Returns true when the program is quitting and false when the user chose to continue. Enabled
/// timers are paused while the dialog is open so their ticks cannot stack up more error boxes, and
/// they are restarted only after Continue.
/// </summary>
public bool ShowError(System.Exception ex, string subName)
{
    Cursor.Current = Cursors.Default;
    if(quitFlag){
        return true;
    }
    System.Collections.ArrayList disabledTimersList = new System.Collections.ArrayList();
    object ob;
    foreach (System.Collections.DictionaryEntry entry in htControls){
        ob = entry.Value;
        if(ob is System.Windows.Forms.Timer && ((System.Windows.Forms.Timer)ob).Enabled){
            ((System.Windows.Forms.Timer)ob).Enabled = false;
            disabledTimersList.Add(ob);
        }
    }
    if(MessageBox.Show(("An error occurred on sub " + subName + ".\r\n\r\n" + ex.Message + "\r\nContinue?"), "Basic4ppc", MessageBoxButtons.YesNo, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1) == DialogResult.No){
        // Choosing No sets quitFlag, so later errors return at once without showing another
        // dialog.
        quitFlag = true;
        if(mainForm != null){
            mainForm.Close();
        }
        return true;
    }
    foreach (System.Windows.Forms.Timer t in disabledTimersList){
        t.Enabled = true;
    }
    return false;
}
/// <summary>
/// Tears down shared state in order: it closes and clears the streams, closes every form except
/// mainForm, stops timers, then disposes each IDisposable object.
/// </summary>
public void CloseProgram(){
    quitFlag = true;
    shownForm = null;
    if(CEnhancedObject.htShemotAzamim != null)
        CEnhancedObject.htShemotAzamim.Clear();
    foreach (System.Collections.DictionaryEntry entry in htStreams){
        ((IStream)entry.Value).Close();
    }
    htStreams.Clear();
    object ob;
    foreach (System.Collections.DictionaryEntry entry in htControls){
        ob = entry.Value;
        if(ob is Dbasic.EnhancedControls.CEnhancedForm && ob != this.mainForm)
            ((Dbasic.EnhancedControls.CEnhancedForm)ob).Close();
        else if(ob is System.Windows.Forms.Timer)
            ((System.Windows.Forms.Timer)ob).Enabled = false;
        // Dispose errors are ignored so that one bad object does not stop the cleanup of the
        // others.
        try{
            if(ob != null && ob is System.IDisposable)
                ((System.IDisposable)ob).Dispose();
        }catch{}
    }
    htControls.Clear();
    GC.Collect();
    Cursor.Current = Cursors.Default;
}
}}//end of namespace
