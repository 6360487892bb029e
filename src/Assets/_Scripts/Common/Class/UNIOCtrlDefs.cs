/*
 * Fixed-size, little-endian packet layouts for device control commands, with integer fields read
 * and written through Packet. Response types parse a received array at fixed offsets in their
 * constructor. Request types offer a static combindContent, which allocates a zero-filled array of
 * getTotalSize() bytes and copies the arguments into fixed slots. Text fields are fixed-width byte
 * arrays padded with NUL bytes, and toString trims those NULs off.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// UNIO 控制命令定义
/// </summary>
public class UNIOCtrlDefs
{
    //string resource atrribute UID
    public const String UID_TAG = "uid";

    //string resource atrribute PWD
    public const String PWD_TAG = "password";

    /// <summary>
    /// Length of the filelist block in AW_cdr_get_file_list; that block starts 8 bytes in, so a
    /// full record is 1000 bytes.
    /// </summary>
    public const int MAX_PACKET_FILE_LIST_LEN = 992;

    public class LanSearchInfo
    {
        public short port;
        public short reserved2;
        public byte[] UID = new byte[64];
        public byte[] IP = new byte[16];
        /// <summary>
        /// Reads the index-th 84-byte record from a buffer of consecutive records: index 2 starts
        /// at 168, its IP at 232 and its port at 248. reserved2 is not read.
        /// </summary>
        public LanSearchInfo(byte[] result, int index)
        {
            Array.Copy(result, index * getTotalSize(), UID, 0, UID.Length);
            Array.Copy(result, index * getTotalSize() + UID.Length, IP, 0, IP.Length);
            port = Packet.byteArrayToShort_Little(result, (index * getTotalSize() + UID.Length + IP.Length));
        }
        /// <summary>
        /// 84 = 64 (UID) + 16 (IP) + 2 (port) + 2 (reserved2).
        /// </summary>
        public static int getTotalSize()
        {
            return 84;
        }

        public string toString()
        {
            // Trim removes NULs from both ends only, so the padding after a shorter UID or IP
            // disappears.
            string uid = Encoding.ASCII.GetString(UID).Trim(new char[] { '\0' });
            string ip = Encoding.ASCII.GetString(IP).Trim(new char[] { '\0' });
            return "LanSearchInfo [UID=" + uid + ", IP=" + ip + ", port=" + port + "]";
        }
    }
    public class AW_cdr_tf_capacity
    {
        public long remain;
        public long total;
        /// <summary>
        /// Two 64-bit values: remain at byte 0 and total at byte 8, so the buffer needs at least 16
        /// bytes.
        /// </summary>
        public AW_cdr_tf_capacity(byte[] result)
        {
            remain = Packet.byteArrayToLong_Little(result, 0);
            total = Packet.byteArrayToLong_Little(result, 8);
        }
        public string toString()
        {
            return new StringBuilder().Append("AW_cdr_tf_capacity [remain=").Append(remain).Append(", total=").Append(total).Append("]").ToString();
        }
    }

    public class AW_cdr_set_cmd
    {
        public int value; ///命令参数

        public AW_cdr_set_cmd()
        {
            value = 0;
        }

        /// <summary>
        /// One 4-byte little-endian int, as produced by combindContent.
        /// </summary>
        public static int getTotalSize()
        {
            return 4;
        }
        /// <summary>
        /// 拼装内容
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] combindContent(int value)
        {
            return Packet.intToByteArray_Little(value);
        }
    }

   

    public class AW_cdr_net_config
    {
        public int record_quality;
        public int record_duration;
        public int record_delayp;
        public int record_slowp;
        public int record_sound;
        public int photo_quality;
        public int photo_timetakephotos;
        public int photo_automatictakephotos;
        public int photo_motiontakephotos;
        public int exposure;
        public int white_balance;
        public int image_rotation;
        public int led_freq;
        public int led_on_off;
        public int screen_sleep;
        public int record_switch;
        public int slow_record_switch;
        public int language;
        public int watermark;
        public int dev_type;
        public byte[] firmware_version = new byte[32];

        /// <summary>
        /// Twenty 4-byte slots, each read as only its low 16 bits and sign-extended to int. After
        /// dev_type the offset is 76, so firmware_version is copied from 80 to 111 and the buffer
        /// needs at least 112 bytes.
        /// </summary>
        public AW_cdr_net_config(byte[] result)
        {
            int offset = 0;
            this.record_quality = Packet.byteArrayToShort_Little(result, offset);
            this.record_duration = Packet.byteArrayToShort_Little(result, offset += 4);
            this.record_delayp = Packet.byteArrayToShort_Little(result, offset += 4);
            this.record_slowp = Packet.byteArrayToShort_Little(result, offset += 4);
            this.record_sound = Packet.byteArrayToShort_Little(result, offset += 4);
            this.photo_quality = Packet.byteArrayToShort_Little(result, offset += 4);
            this.photo_timetakephotos = Packet.byteArrayToShort_Little(result, offset += 4);
            this.photo_automatictakephotos = Packet.byteArrayToShort_Little(result, offset += 4);
            this.photo_motiontakephotos = Packet.byteArrayToShort_Little(result, offset += 4);
            this.exposure = Packet.byteArrayToShort_Little(result, offset += 4);
            this.white_balance = Packet.byteArrayToShort_Little(result, offset += 4);
            this.image_rotation = Packet.byteArrayToShort_Little(result, offset += 4);
            this.led_freq = Packet.byteArrayToShort_Little(result, offset += 4);
            this.led_on_off = Packet.byteArrayToShort_Little(result, offset += 4);
            this.screen_sleep = Packet.byteArrayToShort_Little(result, offset += 4);
            this.record_switch = Packet.byteArrayToShort_Little(result, offset += 4);
            this.slow_record_switch = Packet.byteArrayToShort_Little(result, offset += 4);
            this.language = Packet.byteArrayToShort_Little(result, offset += 4);
            this.watermark = Packet.byteArrayToShort_Little(result, offset += 4);
            this.dev_type = Packet.byteArrayToShort_Little(result, offset += 4);
            Array.Copy(result, offset += 4, this.firmware_version, 0, this.firmware_version.Length);
        }
        public string toString()
        {
            // new char[1] holds a single '\0', so this trims NUL padding.
            string firmwareVersion = Encoding.UTF8.GetString(this.firmware_version).Trim(new char[1]);
            // record_sound is printed under the label "mute".
            return new StringBuilder().Append("AW_cdr_net_config [record_quality=").Append(this.record_quality).Append(", record_duration=").Append(this.record_duration).Append(", record_delayp=").Append(this.record_delayp).Append(", record_slowp=").Append(this.record_slowp).Append(", mute=").Append(this.record_sound).Append(", photo_quality=").Append(this.photo_quality).Append(", photo_timetakephotos=").Append(this.photo_timetakephotos).Append(", photo_automatictakephotos=").Append(this.photo_automatictakephotos).Append(", photo_motiontakephotos=").Append(this.photo_motiontakephotos).Append(", exposure=").Append(this.exposure).Append(", white_balance=").Append(this.white_balance).Append(", image_rotation=").Append(this.image_rotation).Append(", led_freq=").Append(this.led_freq).Append(", led_on_off=").Append(this.led_on_off).Append(", screen_sleep=").Append(this.screen_sleep).Append(", record_switch=").Append(this.record_switch).Append(", slow_record_switch=").Append(this.slow_record_switch).Append(", language=").Append(this.language).Append(", watermark=").Append(this.watermark).Append(", dev_type=").Append(this.dev_type).Append(", firmware_version=").Append(firmwareVersion).Append("]").ToString(); ;
        }
    }

      public class AW_cdr_cmd_resp
    {
        public int value;///命令返回数据
        public AW_cdr_cmd_resp(byte[] result)
        {
            // Only the low 16 bits of the reply are read.
            this.value = Packet.byteArrayToShort_Little(result, 0);
        }
        public string toString()
        {
            return new StringBuilder().Append("AW_cdr_set_cmd_resp [value=").Append(value).Append("]").ToString();
        }
    }


    /**
* 设置默认通道时间
*
*/
    public class AW_cdr_set_time
    {
        public int tm_sec;
        public int tm_min;
        public int tm_hour;
        public int tm_mday;
        public int tm_mon;
        public int tm_year;
        public int tm_wday;
        public int tm_yday;
        public int tm_isdst;
        public AW_cdr_set_time() { }

        public static int getTotalSize()
        {
            return 36;
        }

        /**
         * 组装36字节的时间结构，格式如下
         * int tm_sec：秒，范围 0~59
         * int tm_min：分，范围 0~59
         * int tm_hour：时，范围 0~23
         * int tm_mday：日，范围 0~31
         * int tm_mon：月，范围 0~11
         * int tm_year：年，计年(除1900)
         * int tm_wday：星期(0到6;从星期日开始，0为星期天)
         * int tm_yday：从1月1日算起
         * int tm_isdst：夏令时
         * @return
         */
        public static byte[] combindContent(int year, int month, int day, int hour, int min, int sec)
        {
            // Values are copied unchanged, so callers pass struct tm conventions themselves, e.g.
            // month 11 for December and the year minus 1900.
            byte[] result = new byte[getTotalSize()];
            byte[] b_tm_sec = Packet.intToByteArray_Little(sec);
            Array.Copy(b_tm_sec, 0, result, 0, 4);

            //int tm_min：分，范围 0~59
            byte[] b_tm_min = Packet.intToByteArray_Little(min);
            Array.Copy(b_tm_min, 0, result, 4, 4);

            //int tm_hour：时，范围 0~23
            byte[] b_tm_hour = Packet.intToByteArray_Little(hour);
            Array.Copy(b_tm_hour, 0, result, 8, 4);

            //int tm_mday：日，范围 0~31
            byte[] b_tm_mday = Packet.intToByteArray_Little(day);
            Array.Copy(b_tm_mday, 0, result, 12, 4);

            //int tm_mon：月，范围 0~11
            byte[] b_tm_mon = Packet.intToByteArray_Little(month);
            Array.Copy(b_tm_mon, 0, result, 16, 4);

            //int tm_year：年，计年(除1900)
            byte[] b_tm_year = Packet.intToByteArray_Little(year);
            Array.Copy(b_tm_year, 0, result, 20, 4);

            //int tm_wday：星期(0到6;从星期日开始，0为星期天)
            byte[] b_tm_wday = Packet.intToByteArray_Little(0);
            Array.Copy(b_tm_wday, 0, result, 24, 4);

            //int tm_yday：从1月1日算起
            byte[] b_tm_yday = Packet.intToByteArray_Little(0);
            Array.Copy(b_tm_yday, 0, result, 28, 4);

            //int tm_isdst：夏令时
            byte[] b_tm_isdst = Packet.intToByteArray_Little(0);
            Array.Copy(b_tm_isdst, 0, result, 32, 4);

            return result;
        }
    }

    /// <summary>
    /// 查看指定录像类型下的文件列表请求包
    /// </summary>
    public class AW_cdr_get_file_list
    {
        public int totalCnt; ///总共的video file的个数【deprecated】 
        public int currentIndex;///当前发送file list数据包索引，

        ///可以用来判断是否接受完总数据包（用int满足未来的要求）,从0开始
        public byte[] filelist = new byte[MAX_PACKET_FILE_LIST_LEN]; ///每个文件路径的长度包含\0是64字节
                                                ///一个包最多存放992字节的文件列表路径，即15个TF卡文件
        public AW_cdr_get_file_list(byte[] result)
        {
            // Both counters come from 4-byte slots at 0 and 4 but only their low 16 bits are read;
            // the path list is copied from byte 8, so the input must hold at least 1000 bytes.
            totalCnt = Packet.byteArrayToShort_Little(result, 0);
            currentIndex = Packet.byteArrayToShort_Little(result, 4);
            Array.Copy(result, 8, filelist, 0, this.filelist.Length);
        }

        public string toString()
        {
            // Only NULs at the ends are trimmed; NULs between paths stay in the string.
            string lists = Encoding.UTF8.GetString(filelist).Trim(new char[1]);
            return new StringBuilder("AW_cdr_get_file_list [totalCnt=").Append(totalCnt).Append(", currentIndex=").Append(currentIndex).Append(", filelist=").Append(lists).Append("]").ToString();
        }
        
    }
    public class AW_cdr_get_thumbnail
    {
        public int result; ///返回值，如果成功，就为2，失败就为-1
        public byte[] path = new byte[256];///文件路径255个字符+1个结束符

        public AW_cdr_get_thumbnail(byte[] resultArr)
        {
            // The response layout is path first (bytes 0–255), then the int result at 256;
            // combindContent leaves that result slot zero.
            Array.Copy(resultArr, 0, path, 0, 256);
            this.result = Packet.byteArrayToInt_Little(resultArr, 256);
        }
        public static int getTotalSize()
        {
            // 260 = 256 path bytes + 4-byte result.
            return 260;
        }

        public static byte[] combindContent(byte[] path)
        {
            byte[] result = new byte[getTotalSize()];
            // path is copied from offset 0 with no length check; Array.Copy throws if it is longer
            // than 260 bytes, and shorter paths keep the zero fill as their terminator.
            Array.Copy(path, 0, result, 0, path.Length);
            return result;
        }
    }

    public class AW_cdr_file_trans
    {
        public byte[] url = new byte[512];

        public AW_cdr_file_trans(byte[] result)
        {
            // The URL is read from offset 256 + 52 = 308 for 512 bytes, so the input must be at
            // least 820 bytes.
            Array.Copy(result, AW_cdr_handle_file.getTotalSize() + 52, url, 0, url.Length);
        }
    }

    /**
     * 预览视频，拍照片等ioctrl命令结构
     *
     */
    public class AW_cdr_handle_file
    {
        public byte[] fileName = new byte[256];///	文件路径255个字符+’\0’

        public AW_cdr_handle_file(byte[] result)
        {
            Array.Copy(result, 0, fileName, 0, 256);
        }

        public static int getTotalSize()
        {
            return 256;
        }
        public static byte[] combindContent(byte[] filename)
        {
            byte[] result = new byte[getTotalSize()];
            // A name shorter than 256 bytes is NUL-terminated by the zero fill; a longer one makes
            // Array.Copy throw.
            Array.Copy(filename, 0, result, 0, filename.Length);
            return result;
        }
    }

    public class AW_cdr_wifi_setting
    {
        public AW_cdr_wifi_setting() { }

        public static int getTotalSize()
        {
            // Three 64-byte slots: SSID, old password, new password.
            return 192;
        }
        /**
         * 
         * @param ssid 64字节
         * @param oldPwd 64字节
         * @param newPwd 64字节
         * @return
         */
        public static byte[] combindContent(byte[] ssid, byte[] oldPwd, byte[] newPwd)
        {
            byte[] result = new byte[getTotalSize()];
            // Slots start at 0, 64 and 128, and each argument must fit its 64 bytes. A longer ssid
            // or oldPwd runs into the next slot before that slot is copied over, and a newPwd
            // longer than 64 bytes overruns the array and throws.
            Array.Copy(ssid, 0, result, 0, ssid.Length);
            Array.Copy(oldPwd, 0, result, 64, oldPwd.Length);
            Array.Copy(newPwd, 0, result, 128, newPwd.Length);
        
            return result;
        }
    }
}
