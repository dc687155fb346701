/*
 * Selects the face-recognition filter whose button sits on this object. The static helper searches
 * the scene for a FaceRecognitionFiltersList and passes it the button. With no list in the scene
 * it reports NOT_EXECUTED, and otherwise EXECUTED_EXCLUSIVE.
 */
using UnityEngine;

public class FASelectSelfie : MonoBehaviour, IFlowActionMono
{
    public static class FASelectSelfieStatic
    {
        public static FlowActionResult Execute( FlowState currentState, FaceRecognitionFilterButton button )
        {
            FaceRecognitionFiltersList filtersList = FindObjectOfType< FaceRecognitionFiltersList >();
            if( null != filtersList )
            {
                filtersList.SelectFilter( button );

                return FlowActionResult.EXECUTED_EXCLUSIVE;
            }

            return FlowActionResult.NOT_EXECUTED;
        }
    }


    public FlowActionResult Execute( FlowState state )
    {
        return FASelectSelfieStatic.Execute( state, transform.GetComponent< FaceRecognitionFilterButton >( ) );
    }
}
