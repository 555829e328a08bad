// Stand-in for the MasterAudio plug-in (DarkTonic.MasterAudio): plays nothing. ICustomEventReceiver is the project's own and stays out of here.
namespace DarkTonic.MasterAudio
{
    public class AudioEventGroup { }
}
