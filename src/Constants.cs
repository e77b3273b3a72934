using Sfs2X;

// Settings and the SmartFoxServer client that every screen shares
public class Constants
{
	public static readonly Constants Instance = new();

	public SmartFox SFSConnection = new();
	public bool UseHTTPS;
}
