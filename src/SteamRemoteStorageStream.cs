/*
 * Written bytes collect in a MemoryStream, and each Flush hands the whole buffer to
 * SteamRemoteStorage.FileWrite under the same name, so the cloud file is rewritten with everything
 * written so far. Dispose flushes once more and then drops the buffer, after which Write throws
 * and CanWrite is false.
 */
using System;
using System.IO;
using Steamworks;

/// <summary>
/// A write-only stream into a Steam cloud file: bytes are kept in memory and the whole file is
/// written on Flush and on Dispose.
/// </summary>
public class SteamRemoteStorageStream : Stream
{
	private readonly string m_filename;
	private MemoryStream m_buffer = new MemoryStream();

	public SteamRemoteStorageStream(string filename)
	{
		m_filename = filename;
	}

	public override bool CanRead { get { return false; } }
	public override bool CanSeek { get { return false; } }
	public override bool CanWrite { get { return m_buffer != null; } }
	public override long Length { get { return m_buffer.Length; } }

	public override long Position
	{
		get { return m_buffer.Position; }
		set { throw new NotSupportedException(); }
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		if (m_buffer == null)
		{
			throw new ObjectDisposedException(m_filename);
		}
		m_buffer.Write(buffer, offset, count);
	}

	public override void Flush()
	{
		// GetBuffer returns the backing array, which can be longer than the data, so the count
		// passed is Length; a failed write raises IOException, and once disposed Flush does
		// nothing.
		if (m_buffer != null && !SteamRemoteStorage.FileWrite(m_filename, m_buffer.GetBuffer(), (int)m_buffer.Length))
		{
			throw new IOException("Could not write cloud file '" + m_filename + "'.");
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && m_buffer != null)
		{
			Flush();
			// Cleared only after Flush returns, so a Flush that throws leaves the buffer in place.
			m_buffer = null;
		}
		base.Dispose(disposing);
	}

	public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
	public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
	public override void SetLength(long value) { throw new NotSupportedException(); }
}
