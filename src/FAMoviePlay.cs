/*
 * Plays a full-screen movie from the path given to SetMoviePath, on a black background, fitted
 * with its aspect kept and cancelled by any input. The result is EXECUTED only when
 * Handheld.PlayFullScreenMovie reports success, and the flow state argument is ignored.
 */
using UnityEngine;

public class FAMoviePlay : MonoBehaviour, IFlowActionMono
{
    public static class FAMoviePlayStatic
    {
        public static FlowActionResult Execute( string path )
        {
            bool success = Handheld.PlayFullScreenMovie( path, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit );

            return success ? FlowActionResult.EXECUTED : FlowActionResult.NOT_EXECUTED;
        }
    }


    private string m_moviePath;


    //. IFlowActionMono
    public void SetMoviePath( string path )
    {
        m_moviePath = path;
    }

    public FlowActionResult Execute( FlowState state )
    {
        return FAMoviePlayStatic.Execute( m_moviePath );
    }
}
