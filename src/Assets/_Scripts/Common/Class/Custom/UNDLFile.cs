/// <summary>
/// Plain record for one download: a file name, a source URL, a target directory, a byte size and a
/// progress fraction, each with a getter and setter. UNDLRunnable writes the progress as a value
/// from 0 to 1 while the transfer runs, and UNDLTool compares names to drop duplicate queue
/// entries. The three-argument constructor sets the size to 0.
/// </summary>
public class UNDLFile
{

    private string name;
    private string url;
    private string path;
    private float progress;
    private long file_size;

    public UNDLFile(string name, string url, string path)
    {
        this.name = name;
        this.url = url;
        this.path = path;
        this.file_size = 0;
    }

    public UNDLFile(string name, string url, string path, long file_size)
    {
        this.name = name;
        this.url = url;
        this.path = path;
        this.file_size = file_size;
    }

    public string getName()
    {
        return this.name;
    }

    public void setName(string name)
    {
        this.name = name;
    }

    public string getUrl()
    {
        return this.url;
    }

    public void setUrl(string url)
    {
        this.url = url;
    }

    public string getPath()
    {
        return this.path;
    }

    public void setPath(string path)
    {
        this.path = path;
    }

    public float getProgress()
    {
        return this.progress;
    }

    public void setProgress(float progress)
    {
        this.progress = progress;
    }

    public long getFile_size()
    {
        return this.file_size;
    }

    public void setFile_size(long file_size)
    {
        this.file_size = file_size;
    }
}
