/*
 * Same callback set as IHandActivity, but OnItemSelected also receives the LockBank lock type and
 * an automatic-selection flag.
 */
using UnityEngine;

public interface IMakeUpActivity
{
    bool SupportsActivityType( MakeUpActivityType type );

    void OnStart();

    void OnItemSelected( string selectedItemId, LockBank.LockType lockedByType, bool automaticSelection );

    void OnUpdate();

    void OnStop();

    void OnInputDown( Vector2 screenPos );
    void OnInputDragged( Vector2 screenPos );
    void OnInputUp();
}
