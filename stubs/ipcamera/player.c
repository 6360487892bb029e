/* Stands in for the ijkplayer and frame recorder parts of the camera's native client library `ipcamera`
 * (IjkMediaPlayer_*, Unity_Player_Init, StartRecord/RecordFrame/StopRecord): the player reads a video's size, frame
 * count and duration from its MP4 header (local file, file:// or http:// URL) and plays by the clock; nothing is decoded. */
#define _GNU_SOURCE
#include <fcntl.h>
#include <netdb.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

extern void ipc_set_frame_info(int width, int height, int frames, float seconds); /* camera.c */

enum { MEDIA_PREPARED = 1, MEDIA_PLAYBACK_COMPLETE = 2, MEDIA_SEEK_COMPLETE = 4, MEDIA_ERROR = 100 };
#define MAX_MOOV (64 * 1024 * 1024)

typedef void (*MessageCallback)(int message, int arg1, int arg2);

/* ---------------- reading a file or an HTTP body ---------------- */

typedef struct {
    int fd;
    unsigned char buf[16384];
    size_t pos, len;
} Reader;

/* Reads n bytes into dst, or skips them when dst is NULL. */
static int rd_read(Reader *r, void *dst, uint64_t n)
{
    unsigned char *d = dst;
    while (n) {
        if (r->pos == r->len) {
            ssize_t k = read(r->fd, r->buf, sizeof r->buf);
            if (k <= 0) return -1;
            r->pos = 0;
            r->len = (size_t)k;
        }
        size_t k = r->len - r->pos < n ? r->len - r->pos : (size_t)n;
        if (d) memcpy(d, r->buf + r->pos, k), d += k;
        r->pos += k;
        n -= k;
    }
    return 0;
}

static int rd_line(Reader *r, char *line, size_t cap)
{
    size_t n = 0;
    char c;
    while (rd_read(r, &c, 1) == 0) {
        if (c == '\n') {
            if (n && line[n - 1] == '\r') n--;
            line[n] = 0;
            return 0;
        }
        if (n + 1 < cap) line[n++] = c;
    }
    return -1;
}

/* Opens http://host[:port]/path with a plain GET; the reader then reads the body. */
static int open_http(const char *url, Reader *r)
{
    char host[256], port[16] = "80", line[4096];
    const char *h = url + 7, *path = strchr(h, '/');
    size_t hl = path ? (size_t)(path - h) : strlen(h);
    if (!path) path = "/";
    if (hl >= sizeof host) return -1;
    memcpy(host, h, hl);
    host[hl] = 0;
    char *colon = strrchr(host, ':');
    if (colon) { snprintf(port, sizeof port, "%s", colon + 1); *colon = 0; }

    struct addrinfo hints = { .ai_family = AF_UNSPEC, .ai_socktype = SOCK_STREAM }, *ai = NULL;
    if (getaddrinfo(host, port, &hints, &ai) != 0) return -1;
    r->fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
    struct timeval tv = { 10, 0 };
    if (r->fd >= 0) {
        setsockopt(r->fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
        setsockopt(r->fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
    }
    int ok = r->fd >= 0 && connect(r->fd, ai->ai_addr, ai->ai_addrlen) == 0;
    freeaddrinfo(ai);
    int n = snprintf(line, sizeof line, "GET %s HTTP/1.0\r\nHost: %s:%s\r\nConnection: close\r\n\r\n", path, host, port);
    ok = ok && n < (int)sizeof line && send(r->fd, line, n, MSG_NOSIGNAL) == n;
    ok = ok && rd_line(r, line, sizeof line) == 0 && strncmp(line, "HTTP/", 5) == 0 && strstr(line, " 200") != NULL;
    while (ok && rd_line(r, line, sizeof line) == 0 && line[0]) {} /* headers */
    if (!ok && r->fd >= 0) close(r->fd);
    return ok ? 0 : -1;
}

static int open_source(const char *src, Reader *r)
{
    memset(r, 0, sizeof *r);
    if (!strncmp(src, "http://", 7)) return open_http(src, r);
    char path[4096], *o = path;
    if (!strncmp(src, "file://", 7)) src += 7;
    for (; *src && o < path + sizeof path - 1; src++) { /* %XX of file URLs */
        unsigned hex;
        if (*src == '%' && sscanf(src + 1, "%2x", &hex) == 1) { *o++ = (char)hex; src += 2; }
        else *o++ = *src;
    }
    *o = 0;
    r->fd = open(path, O_RDONLY);
    return r->fd >= 0 ? 0 : -1;
}

/* ---------------- MP4 header ---------------- */

typedef struct { const unsigned char *p; size_t n; } Span;
typedef struct { uint32_t timescale; uint64_t duration; int width, height; int64_t frames; } Mp4Info;

static uint32_t be32(const unsigned char *p) { return (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | p[2] << 8 | p[3]; }
static uint64_t be64(const unsigned char *p) { return (uint64_t)be32(p) << 32 | be32(p + 4); }

/* The payload of the index-th child box of a type (p == NULL when there is none). */
static Span child(Span s, const char *type, int index)
{
    while (s.p && s.n >= 8) {
        uint64_t size = be32(s.p), hdr = 8;
        if (size == 1) { if (s.n < 16) break; size = be64(s.p + 8); hdr = 16; }
        else if (size == 0) size = s.n;
        if (size < hdr || size > s.n) break;
        if (!memcmp(s.p + 4, type, 4) && index-- == 0) return (Span){ s.p + hdr, (size_t)(size - hdr) };
        s.p += size;
        s.n -= (size_t)size;
    }
    return (Span){ NULL, 0 };
}

/* mvhd (timescale, duration), the first trak with a non-zero tkhd width (width, height), its stts (frames). */
static int parse_moov(Span moov, Mp4Info *mi)
{
    Span mvhd = child(moov, "mvhd", 0);
    if (!mvhd.p || mvhd.n < (mvhd.p[0] == 1 ? 32u : 20u)) return -1;
    mi->timescale = be32(mvhd.p + (mvhd.p[0] == 1 ? 20 : 12));
    mi->duration = mvhd.p[0] == 1 ? be64(mvhd.p + 24) : be32(mvhd.p + 16);
    if (mi->timescale == 0) return -1;
    mi->frames = (int64_t)(mi->duration * 30 / mi->timescale);
    for (int i = 0;; i++) {
        Span trak = child(moov, "trak", i), tkhd = child(trak, "tkhd", 0);
        if (!trak.p) break;
        size_t off = tkhd.p && tkhd.p[0] == 1 ? 88 : 76;
        if (!tkhd.p || tkhd.n < off + 8 || (be32(tkhd.p + off) >> 16) == 0) continue;
        mi->width = (int)(be32(tkhd.p + off) >> 16);
        mi->height = (int)(be32(tkhd.p + off + 4) >> 16);
        Span stts = child(child(child(child(trak, "mdia", 0), "minf", 0), "stbl", 0), "stts", 0);
        if (stts.p && stts.n >= 8) {
            mi->frames = 0;
            for (uint32_t k = 0, count = be32(stts.p + 4); k < count && 16 + 8 * (size_t)k <= stts.n; k++)
                mi->frames += be32(stts.p + 8 + 8 * (size_t)k);
        }
        break;
    }
    return 0;
}

static int probe(const char *src, Mp4Info *mi)
{
    Reader *r = malloc(sizeof *r);
    int result = -1;
    memset(mi, 0, sizeof *mi);
    if (!r || open_source(src, r) != 0) { free(r); return -1; }
    for (;;) { /* top-level boxes up to moov */
        unsigned char h[16];
        if (rd_read(r, h, 8) != 0) break;
        uint64_t size = be32(h), hdr = 8;
        if (size == 1) { if (rd_read(r, h + 8, 8) != 0) break; size = be64(h + 8); hdr = 16; }
        if (size < hdr) break;
        if (!memcmp(h + 4, "moov", 4)) {
            unsigned char *moov = size - hdr <= MAX_MOOV ? malloc(size - hdr) : NULL;
            if (moov && rd_read(r, moov, size - hdr) == 0) result = parse_moov((Span){ moov, size - hdr }, mi);
            free(moov);
            break;
        }
        if (rd_read(r, NULL, size - hdr) != 0) break;
    }
    close(r->fd);
    free(r);
    return result;
}

/* ---------------- the player ---------------- */

typedef struct { int message, arg1, arg2; } Event;

static pthread_mutex_t p_lock = PTHREAD_MUTEX_INITIALIZER;
static MessageCallback p_callback;
static int record_frame_number;
static struct {
    char source[4096];
    int gen;                    /* a player thread runs while its generation is current */
    int has_thread;
    pthread_t thread;
    int prepared, playing;
    int64_t duration_ms, position_ms, frames, last_ms;
    Event events[16];           /* delivered by the player thread */
    int nevents;
} P;

static int64_t now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (int64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

static void post(int message, int arg1, int arg2)
{
    if (P.nevents < (int)(sizeof P.events / sizeof P.events[0])) P.events[P.nevents++] = (Event){ message, arg1, arg2 };
}

/* Advances the play position by the clock (position never passes the duration). Called with p_lock held. */
static void advance(void)
{
    int64_t now = now_ms();
    if (P.playing) {
        P.position_ms += now - P.last_ms;
        if (P.position_ms > P.duration_ms) P.position_ms = P.duration_ms;
    }
    P.last_ms = now;
}

static void *player_main(void *arg)
{
    int gen = (int)(intptr_t)arg;
    char source[sizeof P.source];
    Mp4Info mi;
    pthread_mutex_lock(&p_lock);
    memcpy(source, P.source, sizeof source);
    pthread_mutex_unlock(&p_lock);

    int ok = probe(source, &mi) == 0;
    pthread_mutex_lock(&p_lock);
    if (gen == P.gen) {
        if (ok) {
            P.duration_ms = (int64_t)(mi.duration * 1000 / mi.timescale);
            P.frames = mi.frames;
            P.position_ms = 0;
            P.prepared = 1;
            ipc_set_frame_info(mi.width, mi.height, (int)mi.frames, (float)((double)mi.duration / mi.timescale));
            post(MEDIA_PREPARED, 0, 0);
        } else {
            post(MEDIA_ERROR, 1, 0);
        }
        P.last_ms = now_ms();
    }
    while (gen == P.gen) {
        advance();
        if (P.playing && P.position_ms >= P.duration_ms) {
            P.playing = 0;
            post(MEDIA_PLAYBACK_COMPLETE, 0, 0);
        }
        Event events[sizeof P.events / sizeof P.events[0]];
        int n = P.nevents;
        MessageCallback cb = p_callback;
        memcpy(events, P.events, sizeof events);
        P.nevents = 0;
        pthread_mutex_unlock(&p_lock);
        for (int i = 0; i < n; i++)
            if (cb) cb(events[i].message, events[i].arg1, events[i].arg2);
        usleep(10000);
        pthread_mutex_lock(&p_lock);
    }
    pthread_mutex_unlock(&p_lock);
    return NULL;
}

/* Ends the player thread (waits for it, unless called from it) and forgets the video. */
static void close_player(void)
{
    pthread_mutex_lock(&p_lock);
    P.gen++;
    int had = P.has_thread;
    pthread_t th = P.thread;
    P.has_thread = P.prepared = P.playing = P.nevents = 0;
    P.duration_ms = P.position_ms = P.frames = 0;
    pthread_mutex_unlock(&p_lock);
    if (had) {
        if (pthread_equal(th, pthread_self())) pthread_detach(th);
        else pthread_join(th, NULL);
    }
}

void Unity_Player_Init(MessageCallback callback)
{
    pthread_mutex_lock(&p_lock);
    p_callback = callback;
    pthread_mutex_unlock(&p_lock);
}

void IjkMediaPlayer_native_setup(void) { close_player(); }

int IjkMediaPlayer_setDataSourceAndHeaders(const char *path)
{
    if (!path) return -1;
    pthread_mutex_lock(&p_lock);
    snprintf(P.source, sizeof P.source, "%s", path);
    pthread_mutex_unlock(&p_lock);
    return 0;
}

/* Returns at once; the player thread reads the header and reports MEDIA_PREPARED (or MEDIA_ERROR). */
void IjkMediaPlayer_prepareAsync(void)
{
    char source[sizeof P.source];
    pthread_mutex_lock(&p_lock);
    memcpy(source, P.source, sizeof source);
    pthread_mutex_unlock(&p_lock);
    close_player();
    pthread_mutex_lock(&p_lock);
    memcpy(P.source, source, sizeof source);
    P.has_thread = pthread_create(&P.thread, NULL, player_main, (void *)(intptr_t)P.gen) == 0;
    pthread_mutex_unlock(&p_lock);
}

void IjkMediaPlayer_start(void)
{
    pthread_mutex_lock(&p_lock);
    if (P.prepared && !P.playing) {
        if (P.position_ms >= P.duration_ms) P.position_ms = 0; /* after the end, play from the start */
        P.playing = 1;
        P.last_ms = now_ms();
    }
    pthread_mutex_unlock(&p_lock);
}

void IjkMediaPlayer_pause(void)
{
    pthread_mutex_lock(&p_lock);
    advance();
    P.playing = 0;
    pthread_mutex_unlock(&p_lock);
}

void IjkMediaPlayer_stop(void) { IjkMediaPlayer_pause(); }

void IjkMediaPlayer_seekTo(int64_t msec)
{
    pthread_mutex_lock(&p_lock);
    if (P.prepared) {
        advance();
        P.position_ms = msec < 0 ? 0 : msec > P.duration_ms ? P.duration_ms : msec;
        post(MEDIA_SEEK_COMPLETE, 0, 0);
    }
    pthread_mutex_unlock(&p_lock);
}

int IjkMediaPlayer_isPlaying(void)
{
    pthread_mutex_lock(&p_lock);
    int playing = P.playing;
    pthread_mutex_unlock(&p_lock);
    return playing;
}

int64_t IjkMediaPlayer_getCurrentPosition(void)
{
    pthread_mutex_lock(&p_lock);
    advance();
    int64_t pos = P.position_ms;
    pthread_mutex_unlock(&p_lock);
    return pos;
}

int64_t IjkMediaPlayer_getDuration(void)
{
    pthread_mutex_lock(&p_lock);
    int64_t d = P.duration_ms;
    pthread_mutex_unlock(&p_lock);
    return d;
}

int64_t IjkMediaPlayer_release(void) { close_player(); return 0; }
int64_t IjkMediaPlayer_reset(void) { close_player(); return 0; }

/* The frame at the play position while a video is open, else the number the recorder stored. */
int UnityGetCurrentFrameNumber(void)
{
    pthread_mutex_lock(&p_lock);
    advance();
    int f = P.prepared && P.duration_ms > 0 ? (int)(P.position_ms * P.frames / P.duration_ms) : record_frame_number;
    pthread_mutex_unlock(&p_lock);
    return f;
}

void UnitySetCurrentRecordFrameNumber(int f)
{
    pthread_mutex_lock(&p_lock);
    record_frame_number = f;
    pthread_mutex_unlock(&p_lock);
}

/* ---------------- the recorder: raw RGB24 frames appended to a file ---------------- */

static pthread_mutex_t r_lock = PTHREAD_MUTEX_INITIALIZER;
static FILE *r_file;
static size_t r_frame_bytes;

int StartRecord(const char *path, int width, int height, int fps, int bitrate)
{
    (void)fps;
    (void)bitrate;
    pthread_mutex_lock(&r_lock);
    if (r_file) fclose(r_file);
    r_file = path && width > 0 && height > 0 ? fopen(path, "wb") : NULL;
    r_frame_bytes = r_file ? (size_t)width * (size_t)height * 3 : 0;
    int result = r_file ? 0 : -1;
    pthread_mutex_unlock(&r_lock);
    return result;
}

int RecordFrame(const void *buffer)
{
    pthread_mutex_lock(&r_lock);
    int ok = r_file && buffer && fwrite(buffer, 1, r_frame_bytes, r_file) == r_frame_bytes;
    pthread_mutex_unlock(&r_lock);
    return ok ? 0 : -1;
}

int StopRecord(void)
{
    pthread_mutex_lock(&r_lock);
    if (r_file) fclose(r_file);
    r_file = NULL;
    pthread_mutex_unlock(&r_lock);
    return 0;
}
