/* Stand-in for the native push long-connection library klink_interface (KLink.cs): klink_config, klink_init,
 * send_request_data, klink_close, register_server_message. The vendor library keeps one long connection to the
 * push server; this one talks plain HTTP to the push server's stand-in (stubs/Server, routes /klink/...) at the
 * first domain and port of the configuration (the domain resolves through the hosts setting to this machine;
 * the configuration's fixed ip list is never dialled):
 *   klink_init         POST /klink/init   (uid, command, subbiz), then a thread polls GET /klink/poll?uid=U
 *   send_request_data  POST /klink/send?uid=U with the request text (base64 of a VirtualCsCmd)
 *   klink_close        POST /klink/close?uid=U and stops the thread
 * Each line of a poll's answer is one push (base64 of a VirtualScMessage), handed to the registered callback as
 * (text, length) on the polling thread. */
#include <errno.h>
#include <netdb.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct {
    const char *kpn, *kpf, *sub_biz;
    int logEnable;
    const char *logPath, *domain, *ip, *port;
} klink_set;

typedef void (*server_message_cb)(const char *buf, int size);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char host[256] = "localhost", port[16] = "80", uid[128];
static volatile server_message_cb callback;
static volatile int running;
static pthread_t poller;

static void first_of(char *dst, size_t n, const char *list)
{
    if (!list || !*list) return;
    size_t len = strcspn(list, ",");
    if (len >= n) len = n - 1;
    memcpy(dst, list, len);
    dst[len] = 0;
}

/* Percent-encodes src into dst for a query or form value. */
static void escape(char *dst, size_t n, const char *src)
{
    static const char hex[] = "0123456789ABCDEF";
    size_t o = 0;
    for (; src && *src && o + 4 < n; src++) {
        unsigned char c = (unsigned char)*src;
        if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || strchr("-_.~", c)) dst[o++] = c;
        else { dst[o++] = '%'; dst[o++] = hex[c >> 4]; dst[o++] = hex[c & 15]; }
    }
    dst[o] = 0;
}

static int write_all(int fd, const char *data, size_t n)
{
    while (n > 0) {
        ssize_t w = write(fd, data, n);
        if (w < 0 && errno == EINTR) continue;
        if (w <= 0) return 0;
        data += w;
        n -= w;
    }
    return 1;
}

/* One HTTP/1.0 request; returns the malloc'd body (NUL-terminated, its length in *len) or NULL. */
static char *http(const char *method, const char *path, const char *ctype, const char *body, int *len)
{
    char h[256], p[16];
    pthread_mutex_lock(&lock);
    strcpy(h, host); strcpy(p, port);
    pthread_mutex_unlock(&lock);
    struct addrinfo hints = {0}, *res;
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(h, p, &hints, &res) != 0) return NULL;
    int fd = socket(res->ai_family, res->ai_socktype, 0);
    int c = -1;
    if (fd >= 0) {
        struct timeval tv = {10, 0};
        setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
        while ((c = connect(fd, res->ai_addr, res->ai_addrlen)) != 0 && errno == EINTR) {}
    }
    if (c != 0) {
        if (fd >= 0) close(fd);
        freeaddrinfo(res);
        return NULL;
    }
    freeaddrinfo(res);
    size_t blen = body ? strlen(body) : 0;
    char head[1024];
    int hl = snprintf(head, sizeof head, "%s %s HTTP/1.0\r\nHost: %s\r\nContent-Type: %s\r\nContent-Length: %zu\r\n\r\n",
                      method, path, h, ctype, blen);
    if (!write_all(fd, head, hl) || !write_all(fd, body, blen)) { close(fd); return NULL; }
    size_t cap = 4096, got = 0;
    char *buf = malloc(cap);
    ssize_t r;
    /* The runtime's signals (its threads are stopped for collections once a callback has run on this thread)
     * interrupt blocking calls: they are made again. */
    while ((r = read(fd, buf + got, cap - got - 1)) != 0) {
        if (r < 0) {
            if (errno == EINTR) continue;
            break;
        }
        got += r;
        if (got + 1 == cap) buf = realloc(buf, cap *= 2);
    }
    close(fd);
    buf[got] = 0;
    char *start = strstr(buf, "\r\n\r\n");
    if (!start || strncmp(buf + 9, "200", 3) != 0) { free(buf); return NULL; }
    start += 4;
    *len = (int)(got - (start - buf));
    memmove(buf, start, *len + 1);
    return buf;
}

static void *poll_loop(void *arg)
{
    char path[512], u[384];
    while (running) {
        pthread_mutex_lock(&lock);
        escape(u, sizeof u, uid);
        pthread_mutex_unlock(&lock);
        snprintf(path, sizeof path, "/klink/poll?uid=%s", u);
        int len;
        char *body = http("GET", path, "text/plain", NULL, &len);
        if (!body) { usleep(500000); continue; }
        for (char *line = strtok(body, "\n"); line && running; line = strtok(NULL, "\n")) {
            server_message_cb cb = callback;
            if (cb && *line) cb(line, (int)strlen(line));
        }
        free(body);
    }
    return NULL;
}

EXPORT void klink_config(klink_set *set)
{
    pthread_mutex_lock(&lock);
    first_of(host, sizeof host, set->domain);
    first_of(port, sizeof port, set->port);
    pthread_mutex_unlock(&lock);
}

EXPORT void klink_init(const char *user, const char *service_token, const char *service_security, const char *command,
                       const char *subbiz)
{
    char form[2048], u[384], c[384], s[384];
    pthread_mutex_lock(&lock);
    snprintf(uid, sizeof uid, "%s", user ? user : "");
    pthread_mutex_unlock(&lock);
    escape(u, sizeof u, user); escape(c, sizeof c, command); escape(s, sizeof s, subbiz);
    snprintf(form, sizeof form, "uid=%s&command=%s&subbiz=%s", u, c, s);
    int len;
    free(http("POST", "/klink/init", "application/x-www-form-urlencoded", form, &len));
    if (!running) {
        running = 1;
        pthread_create(&poller, NULL, poll_loop, NULL);
    }
}

EXPORT void send_request_data(const char *request)
{
    char path[512], u[384];
    pthread_mutex_lock(&lock);
    escape(u, sizeof u, uid);
    pthread_mutex_unlock(&lock);
    snprintf(path, sizeof path, "/klink/send?uid=%s", u);
    int len;
    free(http("POST", path, "text/plain", request, &len));
}

EXPORT void klink_close(void)
{
    char path[512], u[384];
    pthread_mutex_lock(&lock);
    escape(u, sizeof u, uid);
    pthread_mutex_unlock(&lock);
    snprintf(path, sizeof path, "/klink/close?uid=%s", u);
    int len;
    free(http("POST", path, "text/plain", "", &len));
    if (running) {
        running = 0;
        pthread_join(poller, NULL);
    }
}

EXPORT void register_server_message(server_message_cb cb)
{
    callback = cb;
}
