using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Test media made in code (JPEG, 24-bit BMP thumbnail, MP4 header) and the few steps the gallery tests share.</summary>
public static class Media
{
    public static byte[] Jpeg(int w, int h)
    {
        // A gradient gives the JPEG real content, so the w x h image can be told apart after
        // decoding.
        var t = new Texture2D(w, h, TextureFormat.RGB24, false);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++) t.SetPixel(x, y, new Color(x / (float)w, y / (float)h, 0.5f));
        return t.EncodeToJPG();
    }

    /// <summary>A 24-bit BMP: 54-byte header, then h bottom-up rows of w BGR pixels, each row padded to four bytes.</summary>
    public static byte[] Bmp(int w, int h)
    {
        // Rows are padded to four bytes. Width 4 gives 12 bytes a row and width 8 gives 24, so
        // Bmp(8, 4) is 54 + 96 = 150 bytes.
        var b = new byte[54 + ((w * 3 + 3) & ~3) * h];
        b[0] = (byte)'B'; b[1] = (byte)'M';
        BitConverter.GetBytes(b.Length).CopyTo(b, 2);
        BitConverter.GetBytes(54).CopyTo(b, 10);
        BitConverter.GetBytes(40).CopyTo(b, 14);
        BitConverter.GetBytes(w).CopyTo(b, 18);
        BitConverter.GetBytes(h).CopyTo(b, 22);
        BitConverter.GetBytes((short)1).CopyTo(b, 26);
        BitConverter.GetBytes((short)24).CopyTo(b, 28);
        // Varied pixel bytes, so a copied thumbnail can be compared byte for byte.
        for (int i = 54; i < b.Length; i++) b[i] = (byte)(i * 7);
        return b;
    }

    /// <summary>An MP4 header: ftyp + moov(mvhd, trak(tkhd w x h, mdia(mdhd, hdlr vide, minf(stbl(stts))))).</summary>
    public static byte[] Mp4(int w, int h, int durationMs, int frames)
    {
        byte[] mvhd = new byte[100];
        // A timescale of 1000 makes the durations milliseconds. 0x10000 is a rate of 1.0 in 16.16
        // fixed point.
        Be(mvhd, 12, 1000); Be(mvhd, 16, durationMs); Be(mvhd, 20, 0x10000); Be(mvhd, 96, 2);
        byte[] tkhd = new byte[84];
        // The track width and height are also 16.16 fixed point.
        Be(tkhd, 12, 1); Be(tkhd, 20, durationMs); Be(tkhd, 76, w << 16); Be(tkhd, 80, h << 16);
        byte[] mdhd = new byte[24];
        Be(mdhd, 12, 1000); Be(mdhd, 16, durationMs);
        byte[] hdlr = new byte[25];
        Encoding.ASCII.GetBytes("vide").CopyTo(hdlr, 8);
        byte[] stts = new byte[16];
        // One stts entry of frames samples. Math.Max keeps zero frames from dividing by zero.
        Be(stts, 4, 1); Be(stts, 8, frames); Be(stts, 12, durationMs / Math.Max(1, frames));
        byte[] stbl = Box("stbl", Box("stts", stts));
        byte[] trak = Box("trak", Box("tkhd", tkhd), Box("mdia", Box("mdhd", mdhd), Box("hdlr", hdlr), Box("minf", stbl)));
        return Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0isom")).Concat(Box("moov", Box("mvhd", mvhd), trak)).ToArray();
    }

    static void Be(byte[] b, int at, int v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }

    static byte[] Box(string type, params byte[][] payload)
    {
        var body = payload.SelectMany(p => p).ToArray();
        var b = new byte[8 + body.Length];
        // A box's size counts its own 8-byte header.
        Be(b, 0, b.Length);
        Encoding.ASCII.GetBytes(type).CopyTo(b, 4);
        body.CopyTo(b, 8);
        return b;
    }

    /// <summary>Writes a file (its folder made); returns its path.</summary>
    public static string Put(string dir, string name, byte[] bytes)
    {
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    // ---------------------------------------------------------------- shared steps

    public const string Gallery = "Canvas/MainView/GalleryView/";

    public static string Row(string list, int i, string part = null)
    {
        return Gallery + list + "/List/Rows/Row" + i + (part == null ? "" : "/" + part);
    }

    /// <summary>The title and desc texts of the rows that show files, in order.</summary>
    public static List<string> Rows(string list, string part = "Title")
    {
        var rows = new List<string>();
        // Only eight row objects are read. A row counts only while its position is below the
        // list's file count.
        for (int i = 0; i < 8; i++)
        {
            var t = Scene.Get<Text>(Row(list, i, part));
            if (Scene.Get<FileItem>(Row(list, i)).GetPosition() < Scene.Get<FileFragmentBase>(Gallery + list).getCount()) rows.Add(t.text);
        }
        return rows;
    }

    /// <summary>Connects and opens the camera's file list, until its rows (and URLs) are there.</summary>
    public static FileDevFragment OpenCameraGallery(App app, int files)
    {
        app.Connect();
        App.Do("Canvas/MainView/SwitchBar/Gallery click");
        App.Do(Gallery + "Top/Camera click");
        var dev = Scene.Get<FileDevFragment>(Gallery + "Camera");
        // With files == 0 there are no URLs to wait for.
        bool listed = app.RunUntil(() => dev.getCount() == files && (files == 0 || AllFiles(dev).All(f => f.getUrl().Length > 0)));
        if (!listed) throw new Exception("the camera's list has " + dev.getCount() + " files, not " + files);
        return dev;
    }

    public static IEnumerable<X1File> AllFiles(FileFragmentBase f)
    {
        return f.videoFiles.Concat(f.photoFiles);
    }

    /// <summary>The top-right button, then OPTION (Delete or Download) of the file options: the edit bar is shown.</summary>
    public static void Edit(string option)
    {
        App.Do(Gallery + "Top/Edit click");
        App.Do("Canvas/FileOptDialog/" + option + " click");
    }

    /// <summary>Holds the camera's web server (it answers one connection at a time) until the returned socket is closed.</summary>
    public static TcpClient HoldCameraServer()
    {
        var c = new TcpClient();
        // The open connection itself is the hold. Disposing the client frees the server.
        c.Connect("127.0.0.1", new Uri(Setting.GetString("base_url", "")).Port);
        return c;
    }
}
