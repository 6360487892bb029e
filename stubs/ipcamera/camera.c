/* Stands in for the camera's native client library `ipcamera` (session, IO-control commands, live stream, PC helpers)
 * and for the X1-DV camera itself: its settings, its TF card (a folder) and its web server. The player is in player.c. */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <dirent.h>
#include <netinet/in.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

/* IOTYPE values (src/Assets/3rd/NAT_DLL/Public/Enum/IOTYPE.cs) */
enum {
    AW_IOTYPE_USER_IPCAM_CONNECT_SUCESS = 0x3001, AW_IOTYPE_USER_IPCAM_CONNECT_FAILED = 0x3002,
    AW_IOTYPE_USER_IPCAM_SEARCH_DEVICE = 0x3022,
    NAT_CMD_SET_RECORDER_QUALITY = 0xA001, NAT_CMD_SET_RECORDER_DURATION = 0xA003, NAT_CMD_SET_PHOTO_QUALITY = 0xA005,
    NAT_CMD_SET_WHITE_BALANCE = 0xA007, NAT_CMD_SET_EXPOSURE = 0xA009, NAT_CMD_SET_BOOT_RECORDER = 0xA00B,
    NAT_CMD_SET_MUTE = 0xA00D, NAT_CMD_SET_REAR_VIEW_MIRROR = 0xA00F, NAT_CMD_SET_TIME = 0xA011,
    NAT_CMD_SET_LANGUAGE = 0xA013, NAT_CMD_SET_SMART_DETECT = 0xA015, NAT_CMD_SET_LANE_LINE_CALIBRATION = 0xA017,
    NAT_CMD_SET_IMPACT_SENSITIVITY = 0xA019, NAT_CMD_SET_MOTION_DETECT = 0xA01B, NAT_CMD_SET_WATERMARK = 0xA01D,
    NAT_CMD_FORMAT_TF_CARD = 0xA01F, NAT_CMD_SCREEN_SLEEP = 0xA021, NAT_CMD_GET_FILE_LIST = 0xA025,
    NAT_CMD_CHECK_TF_CARD = 0xA02A, NAT_CMD_DELETE_FILE = 0xA02C, NAT_CMD_RECORD_CTL = 0xA02E,
    NAT_CMD_TURN_OFF_WIFI = 0xA030, NAT_CMD_SET_WIFI_PWD = 0xA031, NAT_CMD_SET_SYNC_FILE = 0xA032,
    NAT_CMD_GET_CONFIG = 0xA034, NAT_CMD_CHANGE_CAM = 0xA036, NAT_CMD_TAKE_PHOTO = 0xA038,
    NAT_CMD_RECORD_ON_OFF = 0xA03A, NAT_CMD_SET_VIDEO_SIZE = 0xA03C, NAT_CMD_NET_CONNECT_STATE = 0xA03E,
    NAT_CMD_SET_RECORDER_BITRATE = 0xA042, NAT_CMD_SET_RECORDER_DELAY_TIME = 0xA044, NAT_CMD_SET_SLOW_GRAPHY = 0xA046,
    NAT_CMD_GET_THUMBNAIL = 0xA048, NAT_CMD_SLOW_RECORD_VEDIO_SIZE = 0xA04A, NAT_CMD_TIME_TAKE_PHOTO = 0xA04C,
    NAT_CMD_AUTO_TIME_TAKE_PHOTO = 0xA04E, NAT_CMD_LED_FREQ = 0xA050, NAT_CMD_LED_ON_OFF = 0xA052,
    NAT_CMD_FACTORY_RESET = 0xA054, NAT_CMD_LIST_IMAGE_ROTATION = 0xA056, NAT_CMD_NOTION_TAKE_PHOTO = 0xA058,
    NAT_CMD_INSERT_TF_CARD = 0xA05A, NAT_CMD_REMOVE_TF_CARD = 0xA05B, NAT_CMD_STOP_NET_RECORD_PREVIEW = 0xA05C,
    NAT_CMD_START_NET_RECORD_PREVIEW = 0xA05E, NAT_CMD_RECORD_TO_FULL_DISK = 0xA061,
};

/* The fields of AW_cdr_net_config, in its order (4 bytes each), then char firmware_version[32] at offset 80. */
enum {
    F_RECORD_QUALITY, F_RECORD_DURATION, F_RECORD_DELAYP, F_RECORD_SLOWP, F_RECORD_SOUND, F_PHOTO_QUALITY,
    F_PHOTO_TIME, F_PHOTO_AUTO, F_PHOTO_MOTION, F_EXPOSURE, F_WHITE_BALANCE, F_IMAGE_ROTATION, F_LED_FREQ,
    F_LED_ON_OFF, F_SCREEN_SLEEP, F_RECORD_SWITCH, F_SLOW_RECORD_SWITCH, F_LANGUAGE, F_WATERMARK, F_DEV_TYPE,
    F_COUNT, F_NONE = -1
};
#define FIRMWARE_VERSION "X1-DV V1.0.3"
#define CONNECT_PWD "12345"           /* X1Device.DEFAULT_PWD */
#define DEFAULT_WIFI_PWD "12345678"
#define MB (1024LL * 1024LL)
#define FILE_LIST_CHUNK 992

/* Commands that set one value (AW_cdr_set_cmd) and answer AW_cdr_cmd_resp with their _RESP type (command + 1).
 * `group`: a non-zero value clears the other fields of the same group, as the app does on its side. */
static const struct { int cmd, field, group; } k_set_cmds[] = {
    { NAT_CMD_SET_RECORDER_QUALITY, F_RECORD_QUALITY, 0 }, { NAT_CMD_SET_RECORDER_DURATION, F_RECORD_DURATION, 1 },
    { NAT_CMD_SET_RECORDER_DELAY_TIME, F_RECORD_DELAYP, 1 }, { NAT_CMD_SLOW_RECORD_VEDIO_SIZE, F_RECORD_SLOWP, 0 },
    { NAT_CMD_SET_MUTE, F_RECORD_SOUND, 0 }, { NAT_CMD_SET_PHOTO_QUALITY, F_PHOTO_QUALITY, 0 },
    { NAT_CMD_TIME_TAKE_PHOTO, F_PHOTO_TIME, 2 }, { NAT_CMD_AUTO_TIME_TAKE_PHOTO, F_PHOTO_AUTO, 2 },
    { NAT_CMD_NOTION_TAKE_PHOTO, F_PHOTO_MOTION, 2 }, { NAT_CMD_SET_EXPOSURE, F_EXPOSURE, 0 },
    { NAT_CMD_SET_WHITE_BALANCE, F_WHITE_BALANCE, 0 }, { NAT_CMD_LIST_IMAGE_ROTATION, F_IMAGE_ROTATION, 0 },
    { NAT_CMD_LED_FREQ, F_LED_FREQ, 0 }, { NAT_CMD_LED_ON_OFF, F_LED_ON_OFF, 0 },
    { NAT_CMD_SCREEN_SLEEP, F_SCREEN_SLEEP, 0 }, { NAT_CMD_RECORD_ON_OFF, F_RECORD_SWITCH, 0 },
    { NAT_CMD_SET_SLOW_GRAPHY, F_SLOW_RECORD_SWITCH, 0 }, { NAT_CMD_SET_LANGUAGE, F_LANGUAGE, 0 },
    { NAT_CMD_SET_WATERMARK, F_WATERMARK, 0 },
    /* accepted, with no field in AW_cdr_net_config */
    { NAT_CMD_SET_BOOT_RECORDER, F_NONE, 0 }, { NAT_CMD_SET_REAR_VIEW_MIRROR, F_NONE, 0 },
    { NAT_CMD_SET_TIME, F_NONE, 0 }, { NAT_CMD_SET_SMART_DETECT, F_NONE, 0 },
    { NAT_CMD_SET_LANE_LINE_CALIBRATION, F_NONE, 0 }, { NAT_CMD_SET_IMPACT_SENSITIVITY, F_NONE, 0 },
    { NAT_CMD_SET_MOTION_DETECT, F_NONE, 0 }, { NAT_CMD_RECORD_CTL, F_NONE, 0 }, { NAT_CMD_SET_SYNC_FILE, F_NONE, 0 },
    { NAT_CMD_CHANGE_CAM, F_NONE, 0 }, { NAT_CMD_SET_VIDEO_SIZE, F_NONE, 0 }, { NAT_CMD_NET_CONNECT_STATE, F_NONE, 0 },
    { NAT_CMD_SET_RECORDER_BITRATE, F_NONE, 0 }, { NAT_CMD_STOP_NET_RECORD_PREVIEW, F_NONE, 0 },
    { NAT_CMD_START_NET_RECORD_PREVIEW, F_NONE, 0 },
};

/* ---------------- settings from the environment ---------------- */

static const char *env_or(const char *name, const char *def)
{
    const char *v = getenv(name);
    return v && *v ? v : def;
}
static const char *card_dir(void) { return env_or("X1_CARD_DIR", "camera_card"); }
static const char *camera_uid(void) { return env_or("X1_UID", "X1DV-000001-ABCDE"); }
static int http_port(void) { return atoi(env_or("X1_HTTP_PORT", "18080")); }

static int is_dir(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}
static int card_present(void) { return is_dir(card_dir()); }

/* ---------------- message queue (read by UnityGetMessage) ---------------- */

typedef struct Msg {
    struct Msg *next;
    int sid, type, uid_len, len;
    char uid[64];
    unsigned char data[];
} Msg;

static pthread_mutex_t q_lock = PTHREAD_MUTEX_INITIALIZER;
static Msg *q_head, *q_tail, *q_current; /* q_current: the message handed out last, kept until the next call */

static void queue_msg(int sid, const char *uid, int type, const void *data, int len)
{
    Msg *m = calloc(1, sizeof(Msg) + (len > 0 ? len : 0));
    if (!m) return;
    m->sid = sid;
    m->type = type;
    snprintf(m->uid, sizeof m->uid, "%s", uid ? uid : "");
    m->uid_len = (int)strlen(m->uid);
    if (len > 0) memcpy(m->data, data, len), m->len = len;
    pthread_mutex_lock(&q_lock);
    if (q_tail) q_tail->next = m; else q_head = m;
    q_tail = m;
    pthread_mutex_unlock(&q_lock);
}

static void queue_clear(void)
{
    pthread_mutex_lock(&q_lock);
    while (q_head) { Msg *n = q_head->next; free(q_head); q_head = n; }
    q_tail = NULL;
    free(q_current);
    q_current = NULL;
    pthread_mutex_unlock(&q_lock);
}

int UnityGetMessage(int *sid, void **uid, int *uid_len, int *cmd_type, void **data, int *data_len)
{
    pthread_mutex_lock(&q_lock);
    free(q_current);
    q_current = q_head;
    if (q_head) { q_head = q_head->next; if (!q_head) q_tail = NULL; }
    Msg *m = q_current;
    pthread_mutex_unlock(&q_lock);
    if (!m) return 0;
    if (sid) *sid = m->sid;
    if (uid) *uid = m->uid;
    if (uid_len) *uid_len = m->uid_len;
    if (cmd_type) *cmd_type = m->type;
    if (data) *data = m->data;
    if (data_len) *data_len = m->len;
    return 1;
}

/* ---------------- camera state ---------------- */

static struct {
    pthread_mutex_t lock;
    int initialised;
    int cfg[F_COUNT];
    char ssid[65], wifi_pwd[65];
    int wifi_on;
    int sid, next_sid;  /* open session (0 = none) */
    char uid[64];       /* UID of the open session */
    int card_seen;      /* card present at the last look */
    int stream_gen;
} cam = { .lock = PTHREAD_MUTEX_INITIALIZER };

static int stream_state;                                           /* PreviewView.VideoStreamState */
static struct { int width, height, frames; float seconds; } frame_info; /* ShowPhotosView.FrameInfo */

void ipc_set_frame_info(int width, int height, int frames, float seconds)
{
    frame_info.width = width;
    frame_info.height = height;
    frame_info.frames = frames;
    frame_info.seconds = seconds;
}

/* Factory settings (the app's X1Device defaults). Called with cam.lock held. */
static void factory_defaults(void)
{
    memset(cam.cfg, 0, sizeof cam.cfg);
    cam.cfg[F_PHOTO_QUALITY] = 2;
    cam.cfg[F_EXPOSURE] = 3;
    cam.cfg[F_WATERMARK] = 1;
    cam.cfg[F_DEV_TYPE] = 1;
    snprintf(cam.ssid, sizeof cam.ssid, "%s", env_or("X1_SSID", "X1-DV"));
    snprintf(cam.wifi_pwd, sizeof cam.wifi_pwd, "%s", DEFAULT_WIFI_PWD);
}

static void lock_cam(void)
{
    pthread_mutex_lock(&cam.lock);
    if (!cam.initialised) {
        factory_defaults();
        cam.wifi_on = 1;
        cam.initialised = 1;
    }
}
static void unlock_cam(void) { pthread_mutex_unlock(&cam.lock); }

static void stop_recording(void) { cam.cfg[F_RECORD_SWITCH] = cam.cfg[F_SLOW_RECORD_SWITCH] = 0; }

/* Ends the session and the stream. Called with cam.lock held. */
static void end_session(void)
{
    cam.sid = 0;
    cam.stream_gen++;
    stream_state = 0;
}

/* Queues an answer of the open session. Called with cam.lock held. */
static void answer(int type, const void *data, int len) { queue_msg(cam.sid, cam.uid, type, data, len); }
static void answer_result(int type, int result) { answer(type, &result, 4); }

/* ---------------- the card folder ---------------- */

/* True if a path has a ".." segment. */
static int has_dotdot(const char *p)
{
    while (*p) {
        size_t n = strcspn(p, "/\\");
        if (n == 2 && p[0] == '.' && p[1] == '.') return 1;
        p += n;
        if (*p) p++;
    }
    return 0;
}

/* The card folder path of a card path ("/mnt/extsd/..." or "mnt/extsd/..."); -1 if it would leave the card. */
static int card_path(char *out, size_t cap, const char *rel)
{
    while (*rel == '/' || *rel == '\\') rel++;
    if (!*rel || has_dotdot(rel)) return -1;
    return snprintf(out, cap, "%s/%s", card_dir(), rel) < (int)cap ? 0 : -1;
}

/* Bytes of the regular files under a folder, or (remove != 0) removes everything under it. */
static int64_t walk_dir(const char *path, int remove)
{
    int64_t total = 0;
    DIR *d = opendir(path);
    if (!d) return 0;
    struct dirent *e;
    while ((e = readdir(d))) {
        if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
        char sub[4096];
        struct stat st;
        snprintf(sub, sizeof sub, "%s/%s", path, e->d_name);
        if (lstat(sub, &st) != 0) continue;
        if (S_ISDIR(st.st_mode)) {
            total += walk_dir(sub, remove);
            if (remove) rmdir(sub);
        } else {
            if (S_ISREG(st.st_mode)) total += st.st_size;
            if (remove) unlink(sub);
        }
    }
    closedir(d);
    return total;
}

static void make_dirs(const char *path)
{
    char p[4096];
    snprintf(p, sizeof p, "%s", path);
    for (char *s = p + 1; *s; s++)
        if (*s == '/') { *s = 0; mkdir(p, 0755); *s = '/'; }
    mkdir(p, 0755);
}

/* Free and total MB of the card (0 and 0 without a card). */
static void tf_capacity(int64_t *free_mb, int64_t *total_mb)
{
    *free_mb = *total_mb = 0;
    if (!card_present()) return;
    *total_mb = atoll(env_or("X1_CARD_MB", "8192"));
    int64_t used = (walk_dir(card_dir(), 0) + MB - 1) / MB;
    *free_mb = *total_mb > used ? *total_mb - used : 0;
}

static int visible(const struct dirent *e) { return e->d_name[0] != '.'; }
static int by_name(const struct dirent **a, const struct dirent **b) { return strcmp((*a)->d_name, (*b)->d_name); }

/* Appends "/<sub>/NAME:SIZE;" for the files of one card folder, sorted by name. */
static void list_files(FILE *out, const char *sub)
{
    char dir[4096], path[4096 + 512];
    struct dirent **names;
    struct stat st;
    snprintf(dir, sizeof dir, "%s/%s", card_dir(), sub);
    int n = scandir(dir, &names, visible, by_name);
    for (int i = 0; i < n; i++) {
        snprintf(path, sizeof path, "%s/%s", dir, names[i]->d_name);
        if (stat(path, &st) == 0 && S_ISREG(st.st_mode))
            fprintf(out, "/%s/%s:%lld;", sub, names[i]->d_name, (long long)st.st_size);
        free(names[i]);
    }
    if (n >= 0) free(names);
}

/* ---------------- IO-control commands ---------------- */

static void answer_file_list(void)
{
    char *list = NULL;
    size_t len = 0;
    FILE *out = open_memstream(&list, &len);
    if (!out) return;
    if (card_present()) {
        list_files(out, "mnt/extsd/video");
        list_files(out, "mnt/extsd/photo");
    }
    fclose(out);
    int count = len ? (int)((len + FILE_LIST_CHUNK - 1) / FILE_LIST_CHUNK) : 1;
    for (int i = 0; i < count; i++) {
        unsigned char packet[8 + FILE_LIST_CHUNK] = { 0 };
        size_t off = (size_t)i * FILE_LIST_CHUNK, n = len - off < FILE_LIST_CHUNK ? len - off : FILE_LIST_CHUNK;
        memcpy(packet, &count, 4);
        memcpy(packet + 4, &i, 4);
        if (len) memcpy(packet + 8, list + off, n);
        answer(NAT_CMD_GET_FILE_LIST + 1, packet, sizeof packet);
    }
    free(list);
}

/* A NUL-terminated copy of a char[256] path field. */
static void path_arg(char out[257], const unsigned char *data, int size)
{
    int n = size < 256 ? (size > 0 ? size : 0) : 256;
    if (n) memcpy(out, data, n);
    out[n] = 0;
}

static void answer_thumbnail(const unsigned char *data, int size)
{
    unsigned char resp[260] = { 0 };
    int result = -1;
    char video[257], full[4096];
    path_arg(video, data, size);
    if (video[0] && !has_dotdot(video)) {
        const char *name = video;
        for (const char *s = video; *s; s++)
            if (*s == '/' || *s == '\\') name = s + 1;
        const char *dot = strrchr(name, '.');
        int stem = dot ? (int)(dot - name) : (int)strlen(name);
        snprintf((char *)resp, 256, "mnt/extsd/video/.thumb/%.*s.bmp", stem, name);
        struct stat st;
        if (card_path(full, sizeof full, (char *)resp) == 0 && stat(full, &st) == 0 && S_ISREG(st.st_mode)) result = 2;
    }
    memcpy(resp + 256, &result, 4);
    answer(NAT_CMD_GET_THUMBNAIL + 1, resp, sizeof resp);
}

static int delete_file(const unsigned char *data, int size)
{
    char rel[257], full[4096];
    struct stat st;
    path_arg(rel, data, size);
    if (card_path(full, sizeof full, rel) != 0 || lstat(full, &st) != 0 || !S_ISREG(st.st_mode) || unlink(full) != 0)
        return -1;
    /* a video's thumbnail goes with it */
    const char *name = strrchr(full, '/') + 1, *dot = strrchr(name, '.');
    if (strstr(rel, "mnt/extsd/video/") && dot) {
        char thumb[4096];
        snprintf(thumb, sizeof thumb, "%s/mnt/extsd/video/.thumb/%.*s.bmp", card_dir(), (int)(dot - name), name);
        unlink(thumb);
    }
    return 0;
}

static int format_card(void)
{
    if (!card_present()) return -1;
    walk_dir(card_dir(), 1);
    char p[4096];
    snprintf(p, sizeof p, "%s/mnt/extsd/video/.thumb", card_dir());
    make_dirs(p);
    snprintf(p, sizeof p, "%s/mnt/extsd/photo", card_dir());
    make_dirs(p);
    return 0;
}

static void set_wifi(const unsigned char *data, int size)
{
    char ssid[65] = { 0 }, old_pwd[65] = { 0 }, new_pwd[65] = { 0 };
    if (size < 192) return;
    memcpy(ssid, data, 64);
    memcpy(old_pwd, data + 64, 64);
    memcpy(new_pwd, data + 128, 64);
    if (strcmp(old_pwd, cam.wifi_pwd) != 0) return;
    if (ssid[0]) snprintf(cam.ssid, sizeof cam.ssid, "%s", ssid);
    snprintf(cam.wifi_pwd, sizeof cam.wifi_pwd, "%s", new_pwd);
}

/* One command of the open session. Called with cam.lock held. */
static void handle_ioctrl(int type, const unsigned char *data, int size)
{
    int value = 0;
    if (data && size >= 4) memcpy(&value, data, 4);
    switch (type) {
    case NAT_CMD_GET_CONFIG: {
        unsigned char resp[F_COUNT * 4 + 32] = { 0 };
        memcpy(resp, cam.cfg, sizeof cam.cfg);
        memcpy(resp + F_COUNT * 4, FIRMWARE_VERSION, strlen(FIRMWARE_VERSION));
        answer(type + 1, resp, sizeof resp);
        return;
    }
    case NAT_CMD_CHECK_TF_CARD: {
        int64_t cap[2];
        tf_capacity(&cap[0], &cap[1]);
        answer(type + 1, cap, sizeof cap);
        return;
    }
    case NAT_CMD_GET_FILE_LIST: answer_file_list(); return;
    case NAT_CMD_GET_THUMBNAIL: answer_thumbnail(data, size); return;
    case NAT_CMD_DELETE_FILE: answer_result(type + 1, delete_file(data, size)); return;
    case NAT_CMD_FORMAT_TF_CARD: answer_result(type + 1, format_card()); return;
    case NAT_CMD_FACTORY_RESET: factory_defaults(); answer_result(type + 1, 0); return;
    case NAT_CMD_TAKE_PHOTO: answer_result(type + 1, card_present() ? 0 : -1); return;
    case NAT_CMD_TURN_OFF_WIFI: cam.wifi_on = 0; end_session(); return;
    case NAT_CMD_SET_WIFI_PWD: set_wifi(data, size); return;
    }
    for (size_t i = 0; i < sizeof k_set_cmds / sizeof k_set_cmds[0]; i++) {
        if (k_set_cmds[i].cmd != type) continue;
        int field = k_set_cmds[i].field, group = k_set_cmds[i].group;
        if ((field == F_RECORD_SWITCH || field == F_SLOW_RECORD_SWITCH) && value != 0 && !card_present()) {
            answer_result(type + 1, -1);
            return;
        }
        if (field != F_NONE) {
            if (group && value != 0)
                for (size_t j = 0; j < sizeof k_set_cmds / sizeof k_set_cmds[0]; j++)
                    if (k_set_cmds[j].group == group) cam.cfg[k_set_cmds[j].field] = 0;
            cam.cfg[field] = value;
        }
        answer_result(type + 1, 0);
        return;
    }
    /* unknown command: no answer */
}

/* ---------------- the camera's own notices ---------------- */

static void poll_notices(void)
{
    int zero = 0;
    lock_cam();
    if (cam.sid > 0) {
        int present = card_present();
        if (present != cam.card_seen) {
            cam.card_seen = present;
            if (!present) stop_recording();
            answer(present ? NAT_CMD_INSERT_TF_CARD : NAT_CMD_REMOVE_TF_CARD, &zero, 4);
        }
        if (present && (cam.cfg[F_RECORD_SWITCH] || cam.cfg[F_SLOW_RECORD_SWITCH])) {
            int64_t free_mb, total_mb;
            tf_capacity(&free_mb, &total_mb);
            if (free_mb <= 0) {
                stop_recording();
                answer(NAT_CMD_RECORD_TO_FULL_DISK, &zero, 4);
            }
        }
    }
    unlock_cam();
}

/* ---------------- the camera's web server ---------------- */

static int hex_value(int c)
{
    return c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
}

static void url_decode(char *s)
{
    char *o = s;
    for (; *s; s++) {
        if (*s == '%' && hex_value(s[1]) >= 0 && hex_value(s[2]) >= 0) {
            *o++ = (char)(hex_value(s[1]) * 16 + hex_value(s[2]));
            s += 2;
        } else *o++ = *s;
    }
    *o = 0;
}

static int send_all(int fd, const void *buf, size_t n)
{
    const char *p = buf;
    while (n) {
        ssize_t k = send(fd, p, n, MSG_NOSIGNAL);
        if (k <= 0) return -1;
        p += k;
        n -= (size_t)k;
    }
    return 0;
}

static void send_status(int fd, const char *status)
{
    char head[256];
    int n = snprintf(head, sizeof head, "HTTP/1.1 %s\r\nContent-Type: text/plain\r\nContent-Length: %zu\r\n"
                     "Connection: close\r\n\r\n%s\n", status, strlen(status) + 1, status);
    send_all(fd, head, n);
}

static const char *content_type(const char *path)
{
    const char *dot = strrchr(path, '.');
    if (dot && !strcasecmp(dot, ".mp4")) return "video/mp4";
    if (dot && (!strcasecmp(dot, ".jpg") || !strcasecmp(dot, ".jpeg"))) return "image/jpeg";
    if (dot && !strcasecmp(dot, ".bmp")) return "image/bmp";
    if (dot && !strcasecmp(dot, ".png")) return "image/png";
    return "application/octet-stream";
}

/* Answers one request of a connection: GET (or HEAD) of a card file. */
static void serve(int fd)
{
    char req[8192], method[16], target[4096], path[4096];
    size_t len = 0;
    struct timeval tv = { 5, 0 };
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
    setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
    while (len < sizeof req - 1) {
        ssize_t k = recv(fd, req + len, sizeof req - 1 - len, 0);
        if (k <= 0) break;
        len += (size_t)k;
        req[len] = 0;
        if (strstr(req, "\r\n\r\n") || strstr(req, "\n\n")) break;
    }
    req[len] = 0;
    if (sscanf(req, "%15s %4095s", method, target) != 2) { send_status(fd, "400 Bad Request"); return; }
    int head = !strcmp(method, "HEAD");
    if (strcmp(method, "GET") && !head) { send_status(fd, "405 Method Not Allowed"); return; }
    target[strcspn(target, "?#")] = 0;
    url_decode(target);
    if (has_dotdot(target)) { send_status(fd, "403 Forbidden"); return; }
    struct stat st;
    FILE *f = NULL;
    if (card_path(path, sizeof path, target) != 0 || stat(path, &st) != 0 || !S_ISREG(st.st_mode) ||
        !(f = fopen(path, "rb"))) {
        send_status(fd, "404 Not Found");
        return;
    }
    char buf[65536];
    int n = snprintf(buf, sizeof buf, "HTTP/1.1 200 OK\r\nContent-Type: %s\r\nContent-Length: %lld\r\n"
                     "Connection: close\r\n\r\n", content_type(path), (long long)st.st_size);
    int ok = send_all(fd, buf, n) == 0;
    size_t k;
    while (ok && !head && (k = fread(buf, 1, sizeof buf, f)) > 0) ok = send_all(fd, buf, k) == 0;
    fclose(f);
}

static int open_listener(int port)
{
    int fd = socket(AF_INET, SOCK_STREAM, 0), one = 1;
    struct sockaddr_in a = { .sin_family = AF_INET, .sin_port = htons(port) };
    a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    if (fd < 0) return -1;
    setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (bind(fd, (struct sockaddr *)&a, sizeof a) != 0 || listen(fd, 16) != 0) {
        fprintf(stderr, "ipcamera: the camera's web server can't listen on 127.0.0.1:%d\n", port);
        close(fd);
        return -1;
    }
    return fd;
}

static int64_t now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (int64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

/* The camera's thread: web server and notices. */
static pthread_mutex_t life_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t cam_thread;
static int cam_running, listen_fd = -1, server_port;
static volatile int cam_stop;

static void *camera_main(void *arg)
{
    (void)arg;
    int64_t last = now_ms();
    while (!cam_stop) {
        struct pollfd p = { listen_fd, POLLIN, 0 };
        if (poll(&p, 1, 50) > 0 && (p.revents & POLLIN)) {
            int c = accept(listen_fd, NULL, NULL);
            if (c >= 0) { serve(c); close(c); }
        }
        if (now_ms() - last >= 200) { poll_notices(); last = now_ms(); }
    }
    return NULL;
}

/* ---------------- the client library's API (UNJni) ---------------- */

int UnityInitNetClient(void)
{
    pthread_mutex_lock(&life_lock);
    lock_cam();
    cam.wifi_on = 1;     /* freshly powered */
    stop_recording();
    end_session();
    unlock_cam();
    queue_clear();
    if (!cam_running) {
        server_port = http_port();
        listen_fd = open_listener(server_port);
        cam_stop = 0;
        cam_running = pthread_create(&cam_thread, NULL, camera_main, NULL) == 0;
    }
    pthread_mutex_unlock(&life_lock);
    return 0;
}

int UnityDeInitNetClient(void)
{
    pthread_mutex_lock(&life_lock);
    if (cam_running) {
        cam_stop = 1;
        pthread_join(cam_thread, NULL);
        cam_running = 0;
    }
    if (listen_fd >= 0) close(listen_fd);
    listen_fd = -1;
    lock_cam();
    end_session();
    unlock_cam();
    queue_clear();
    pthread_mutex_unlock(&life_lock);
    return 0;
}

int UnitySearchDevice(void)
{
    lock_cam();
    int wifi = cam.wifi_on;
    unlock_cam();
    if (!wifi) {
        queue_msg(0, "", AW_IOTYPE_USER_IPCAM_SEARCH_DEVICE, NULL, 0);
        return 1;
    }
    unsigned char rec[84] = { 0 };  /* LanSearchInfo: UID[64], IP[16], short port, short reserved */
    int16_t port = (int16_t)(cam_running ? server_port : http_port());
    snprintf((char *)rec, 64, "%s", camera_uid());
    snprintf((char *)rec + 64, 16, "127.0.0.1");
    memcpy(rec + 80, &port, 2);
    queue_msg(0, "", AW_IOTYPE_USER_IPCAM_SEARCH_DEVICE, rec, sizeof rec);
    return 1;
}

int UnityConnectDevice(const char *uid, const char *pwd)
{
    int sid = -1;
    lock_cam();
    if (cam.wifi_on && uid && pwd && !strcmp(uid, camera_uid()) && !strcmp(pwd, CONNECT_PWD)) {
        end_session();
        sid = cam.sid = ++cam.next_sid;
        snprintf(cam.uid, sizeof cam.uid, "%s", uid);
        cam.card_seen = card_present();
        answer(AW_IOTYPE_USER_IPCAM_CONNECT_SUCESS, NULL, 0);
    } else {
        queue_msg(-1, uid, AW_IOTYPE_USER_IPCAM_CONNECT_FAILED, NULL, 0);
    }
    unlock_cam();
    return sid;
}

int UnityDisConnectDevice(int sid)
{
    lock_cam();
    if (sid > 0 && sid == cam.sid) end_session();
    unlock_cam();
    return 0;
}

/* The last command of an open session (its type and data), kept for the tests: what the camera was sent. */
static struct { int type, size; unsigned char data[256]; } last_cmd;

int UnitySendIOCtrl(int sid, int type, const unsigned char *data, int size)
{
    int ok;
    lock_cam();
    ok = sid > 0 && sid == cam.sid;
    if (ok) {
        last_cmd.type = type;
        last_cmd.size = data && size > 0 ? (size < 256 ? size : 256) : 0;
        if (last_cmd.size) memcpy(last_cmd.data, data, last_cmd.size);
        handle_ioctrl(type, data, size);
    }
    unlock_cam();
    return ok ? 0 : -1;
}

/* Not in the library (the tests read it): the last command's type, its data copied into `data` (at most `cap` bytes). */
int ipc_last_command(unsigned char *data, int cap)
{
    lock_cam();
    int type = last_cmd.type, n = last_cmd.size < cap ? last_cmd.size : cap;
    if (data && n > 0) memcpy(data, last_cmd.data, n);
    unlock_cam();
    return type;
}

int *UnityGetVideoStreamState(void) { return &stream_state; }
void *UnityGetUnityFrameInfo(void) { return &frame_info; }

/* Called from a worker thread of the app: STARTING, then STARTED a moment later. */
int UnityStartIpcamStream(int sid)
{
    lock_cam();
    int gen = ++cam.stream_gen, ok = sid > 0 && sid == cam.sid;
    stream_state = ok ? 1 : 0;
    unlock_cam();
    if (!ok) return -1;
    usleep(50000);
    lock_cam();
    ok = gen == cam.stream_gen && sid == cam.sid;
    if (ok) {
        ipc_set_frame_info(1920, 960, 0, 0);
        stream_state = 2;
    }
    unlock_cam();
    return ok ? 0 : -1;
}

int UnityStopIpcamStream(int sid)
{
    (void)sid;
    lock_cam();
    cam.stream_gen++;
    stream_state = 0;
    unlock_cam();
    return 0;
}

/* ---------------- PC helpers (PiMessage, PanoHPlugin) ---------------- */

/* The WiFi network this machine is on. */
const char *GetWindowsSSID(void)
{
    static char ssid[128];
    const char *wlan = getenv("X1_WLAN_SSID");
    if (wlan) {
        snprintf(ssid, sizeof ssid, "%s", wlan);
    } else {
        lock_cam();
        snprintf(ssid, sizeof ssid, "%s", cam.wifi_on ? cam.ssid : "");
        unlock_cam();
    }
    return ssid;
}

/* The chosen folder, as UTF-16LE. */
const uint16_t *OpenSelectDirectoryDialog(const unsigned char *title)
{
    static uint16_t out[4096];
    char cwd[4096];
    const char *dir = getenv("X1_SELECT_DIR");
    (void)title;
    if (!dir || !*dir) dir = getcwd(cwd, sizeof cwd) ? cwd : "";
    size_t n = 0;
    for (const unsigned char *p = (const unsigned char *)dir; *p && n + 2 < sizeof out / sizeof out[0];) {
        uint32_t c = *p++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra) c &= 0x3Fu >> extra;
        while (extra-- > 0 && (*p & 0xC0) == 0x80) c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            out[n++] = (uint16_t)(0xD800 | (c >> 10));
            out[n++] = (uint16_t)(0xDC00 | (c & 0x3FF));
        } else out[n++] = (uint16_t)c;
    }
    out[n] = 0;
    return out;
}

int64_t TotalDiskSpace(void)
{
    struct statvfs s;
    return statvfs(".", &s) == 0 ? (int64_t)s.f_blocks * (int64_t)s.f_frsize : 0;
}

int64_t FreeDiskSpace(void)
{
    struct statvfs s;
    return statvfs(".", &s) == 0 ? (int64_t)s.f_bavail * (int64_t)s.f_frsize : 0;
}

void SaveTextureToAlbum(const char *path) { (void)path; }
void SetTextureFromUnity(void *y, void *u, void *v) { (void)y; (void)u; (void)v; }

static void render_event(int event_id) { (void)event_id; }
typedef void (*RenderEventFunc)(int);
RenderEventFunc GetRenderEventFunc(void) { return render_event; }
