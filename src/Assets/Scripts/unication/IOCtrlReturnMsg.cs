/**
 * IOCtrl message wrapper
 */

public class IOCtrlReturnMsg
{
	private int sid;
	/// <summary>
	/// Kept as raw bytes, unlike the string uid that CCGlobal stores in the device file.
	/// </summary>
	private byte[] uid;
	private IOTYPE IOCTRLType;
	private byte[] data;
	/// <summary>
	/// Passed in beside data. Nothing here ties it to data.Length.
	/// </summary>
	private int len;

	/// <summary>
	/// Both arrays are kept by reference, not copied.
	/// </summary>
	public IOCtrlReturnMsg (int sid, byte[] uid, IOTYPE IOCTRLType, byte[] data, int len)
	{
		this.sid = sid;
		this.uid = uid;
		this.IOCTRLType = IOCTRLType;
		this.data = data;
		this.len = len;
	}

	/// <summary>
	/// Gets the sid.
	/// </summary>
	/// <returns>The sid.</returns>
	public int getSid()
	{
		return sid;
	}

	/// <summary>
	/// Sets the sid.
	/// </summary>
	/// <param name="sid">Sid.</param>
	public void setSid(int sid)
	{
		this.sid = sid;
	}

	/// <summary>
	/// Gets the uid.
	/// </summary>
	/// <returns>The uid.</returns>
	public byte[] getUid()
	{
		return uid;
	}

	/// <summary>
	/// Sets the uid.
	/// </summary>
	/// <param name="uid">Uid.</param>
	public void setUid(byte[] uid)
	{
		this.uid = uid;
	}

	/// <summary>
	/// Gets the I OC TR type.
	/// </summary>
	/// <returns>The I OC TR type.</returns>
	public IOTYPE getIOCTRLType()
	{
		return IOCTRLType;
	}

	/// <summary>
	/// Sets the I OC TR type.
	/// </summary>
	/// <param name="IOCTRLType">I OC TR type.</param>
	public void setIOCTRLType(IOTYPE IOCTRLType)
	{
		this.IOCTRLType = IOCTRLType;
	}

	/// <summary>
	/// Gets the data.
	/// </summary>
	/// <returns>The data.</returns>
	public byte[] getData()
	{
		return data;
	}

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void setData(byte[] data)
	{
		this.data = data;
	}

	/// <summary>
	/// Gets the len.
	/// </summary>
	/// <returns>The len.</returns>
	public int getLen()
	{
		return len;
	}

	/// <summary>
	/// Sets the len.
	/// </summary>
	/// <param name="len">Len.</param>
	public void setLen(int len)
	{
		this.len = len;
	}
}
