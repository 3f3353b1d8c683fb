/*
 * Edit mode of the defence editor when nothing is being added, edited or moved.
 */
public class DEFENDEDIT_TYPE
{
    public const int NONE = DefendEdit_Model.IDLE_MODE;
}
