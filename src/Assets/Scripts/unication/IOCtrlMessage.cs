using System;
using System.Text;

/// <summary>
/// IOCtrl message.
/// </summary>
public class IOCtrlMessage
{
	/// <summary>
	/// sendConnectState fills this from the device's getSid().
	/// </summary>
	private int sid;// session id

	private IOTYPE IOCtrlType;

	/// <summary>
	/// Stored apart from IOCtrlData and never compared with its length here.
	/// </summary>
	private int IOCtrlDataSize;

	private byte[] IOCtrlData;

	/// <summary>
	/// Leaves the data null and the size 0. toString copes with null data.
	/// </summary>
	public IOCtrlMessage ()
	{

	}

	/// <summary>
	/// The array reference is stored without copying, so later changes made by the caller show up
	/// in the message.
	/// </summary>
	public IOCtrlMessage( int sid, IOTYPE iOCtrlType, byte[] iOCtrlData, int iOCtrlDataSize) 
	{
		this.sid = sid;
		this.IOCtrlType = iOCtrlType;
		this.IOCtrlDataSize = iOCtrlDataSize;
		this.IOCtrlData = iOCtrlData;
	}

	/// <summary>
	/// Gets the sid.
	/// </summary>
	/// <returns>The sid.</returns>
	public int getSid()
	{
		return this.sid;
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
	/// Gets the I OC trl type.
	/// </summary>
	/// <returns>The I oc trl type.</returns>
	public IOTYPE getIOCtrlType()
	{
		return this.IOCtrlType;
	}

	/// <summary>
	/// Sets the I OC trl type.
	/// </summary>
	/// <param name="iOCtrlType">I OC trl type.</param>
	public void setIOCtrlType(IOTYPE iOCtrlType)
	{
		this.IOCtrlType = iOCtrlType;
	}

	/// <summary>
	/// Gets the I OC trl data.
	/// </summary>
	/// <returns>The I oc trl data.</returns>
	public byte[] getIOCtrlData()
	{
		return this.IOCtrlData;
	}

	/// <summary>
	/// Sets the I OC trl data.
	/// </summary>
	/// <param name="iOCtrlData">I OC trl data.</param>
	public void setIOCtrlData(byte[] iOCtrlData)
	{
		this.IOCtrlData = iOCtrlData;
	}

	/// <summary>
	/// Gets the I OC trl data size.
	/// </summary>
	/// <returns>The I oc trl data size.</returns>
	public int getIOCtrlDataSize()
	{
		return this.IOCtrlDataSize;
	}

	/// <summary>
	/// Sets the I OC trl data size.
	/// </summary>
	/// <param name="iOCtrlDataSize">I OC trl data size.</param>
	public void setIOCtrlDataSize(int iOCtrlDataSize)
	{
		this.IOCtrlDataSize = iOCtrlDataSize;
	}


	/// <summary>
	/// To the string.
	/// </summary>
	/// <returns>The string.</returns>
	public string toString()
	{
		string dataStr = string.Empty;
		if (IOCtrlData != null)
		{
			// Decodes as UTF-8 and trims NUL bytes at both ends, so zero-padded buffers print only
			// their text.
			dataStr = System.Text.Encoding.UTF8.GetString(this.IOCtrlData).Trim('\0');
		}

		return new StringBuilder().Append("[sid=").Append(this.sid).Append("]")
			.Append("[IOCtrlType=").Append(this.IOCtrlType).Append("]")
			.Append("[IOCtrlData=").Append(dataStr).Append("]")
			.Append("[IOCtrlDataSize=").Append(this.IOCtrlDataSize).Append("]").ToString();
	}
}
