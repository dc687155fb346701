/// <summary>
/// Single no-argument call that confirms a post.
/// </summary>
public interface IFSSpookygramCreatePost
{
	void ConfirmPost();
}
