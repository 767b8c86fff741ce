/// <summary>
/// A stage's special message by number: the value is the 1-based index into the stage's
/// Specialmessages (OperationStage.showSpecialMessage), so None (0) shows nothing.
/// </summary>
public enum SpecialMessages
{
    None = 0,
    Message1,
    Message2,
    Message3,
    Message4,
    Message5,
    Message6,
    Message7,
    Message8,
    Message9,
    Message10
}
