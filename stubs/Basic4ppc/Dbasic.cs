// Stand-in for the Basic4ppc runtime (namespace Dbasic) that Basic4ppc compiles into each program:
// only the members that b4p.cs calls.
namespace Dbasic {
using System;
using System.Collections;
using System.IO;
using System.Text;

public interface IStream { void Close(); }

public interface IEnhancedControl { void AddRunTimeEvent(string eventName, string subName); }

public class CCompareNumbers {}

public class CHtControls : Hashtable {}

public class CStreamReader : StreamReader, IStream
{
    public CStreamReader(string path, Encoding encoding) : base(path, encoding) {}
}

public class Other
{
    public Other(b4p main) {}
    // A count that runs past the end gives the rest of the string.
    public string SubString(string text, int start, int count)
    {
        if (start + count > text.Length)
            return text.Substring(start);
        return text.Substring(start, count);
    }
    public long DateTimeParse(string text, string format)
    {
        return DateTime.ParseExact(text, format, b4p.cul).Ticks;
    }
}
}

namespace Dbasic.EnhancedControls {
using System;
using System.Collections;
using System.Reflection;

public class CEnhancedForm : System.Windows.Forms.Form {}

public class CEnhancedObject
{
    public Hashtable htShemotAzamim = new Hashtable();
    b4p main;
    public CEnhancedObject(b4p main) { this.main = main; }
    // Runs the sub subName when the control's event eventName fires, with sender set to the control's name.
    public void AddRunTimeEvent(object control, string name, string eventName, string subName)
    {
        EventInfo info = control.GetType().GetEvent(eventName);
        EventHandler run = delegate { main.sender = name; ((b4p.del0)main.htSubs[subName])(); };
        info.AddEventHandler(control, Delegate.CreateDelegate(info.EventHandlerType, run.Target, run.Method));
    }
}
}
