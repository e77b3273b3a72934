// Keeps the grid dimensions that the server sends with the login
public class PackagesManager
{
	public static readonly PackagesManager Instance = new();

	public short Width { get; private set; }
	public short Height { get; private set; }

	public void SetPackageDimensions(short width, short height)
	{
		Width = width;
		Height = height;
	}

	public void Reset() => Width = Height = 0;
}
