/// <summary>
/// Integer results an Android activity returns: OK is -1, canceled 0, user-defined codes start at
/// 1.
/// </summary>
public enum AdroidActivityResultCodes
{
    RESULT_OK = -1,
	RESULT_CANCELED = 0,
	RESULT_FIRST_USER = 1
}
