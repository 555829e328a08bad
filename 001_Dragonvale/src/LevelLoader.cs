using UnityEngine;

using System.Collections;

using UnityEngine.SceneManagement;

/// <summary>
/// Holds one persistent instance, found or created on demand, that runs the loading coroutine.
/// </summary>
public class LevelLoader : MonoBehaviour
{
    private const string loading_level_name = "loading";

    // Singleton variable to keep state
    private static LevelLoader s_instance;

    public static string incomingLevel()
    {
        return s_next_level;
    }

    //  two management variables to load assets in a streaming fashion
    private bool loading_complete = true;
    private static string s_next_level;

    //   public interface
    public static void loadLevelWithLoadScreen(string scene_name)
    {
        checkInstance();
        s_next_level = scene_name;
        // The target is stored before loading so incomingLevel reports it while the loading scene
        // is up.
        s_instance.startLevelLoad(scene_name);
    }

    /// <summary>
    /// The loaded scene must call this; otherwise the coroutine waits forever and the loading
    /// objects stay.
    /// </summary>
    public static void levelLoadCompleted()
    {
        checkInstance();
        s_instance.loading_complete = true;
    }

    public static bool isLoadingInProgress()
    {
        checkInstance();
        return !s_instance.loading_complete;
    }

    //   utilities for internal use
    static void checkInstance()
    {
        if( s_instance == null )
        {
            s_instance = FindObjectOfType<LevelLoader>();
        }

        if(s_instance == null )
        {
            // The created object persists through DontDestroyOnLoad in Start.
            GameObject holder = new GameObject();
            s_instance = holder.AddComponent<LevelLoader>();
        }
    }

    void Start()
    {
        DontDestroyOnLoad( this.gameObject );
    }

    public void startLevelLoad( string name )
    {
      UserdataManager.setCurrentLevel(name);
        loading_complete = false;
        StartCoroutine( EloadLevel( name ) );
    }

    IEnumerator EloadLevel( string name )
    {
        // first, load the Loading Scene (should be part of build - only one of it's kind)
        SceneManager.LoadScene( loading_level_name, LoadSceneMode.Single );

        // wait one frame
        yield return new WaitForEndOfFrame();

        // then async load the game scene
        SceneManager.LoadSceneAsync( name, LoadSceneMode.Additive );

        while( !loading_complete )
        {
            yield return new WaitForEndOfFrame();
    }

        // then destroy the loading components
        GameObject[] loading_components = GameObject.FindGameObjectsWithTag( "Loading" );

        for(int i=0;i<loading_components.Length;++i )
        {
            Destroy( loading_components[i] );
        }
    }
}
