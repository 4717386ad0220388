/*
 * Stand-in for the klink_interface long-connection library (not the real one). It keeps the configuration, the
 * session and the message callback that it is given; no link server is reachable from here, so the link never
 * comes up: requests sent while it is down are dropped, as the real library does before it is connected, and no
 * server message ever reaches the callback.
 */
#include <stdlib.h>
#include <string.h>

#include "win32.h"

/* Field for field as KLink.klink_set. */
typedef struct
{
    const char *kpn;
    const char *kpf;
    const char *sub_biz;
    BOOL log_enable;
    const char *log_path;
    const char *domain;
    const char *ip;
    const char *port;
} klink_set;

typedef void (*server_message_callback)(void *buffer, int32_t size);

static struct
{
    char *kpn, *kpf, *sub_biz, *log_path, *domain, *ip, *port;
    BOOL log_enable;
    char *uid, *service_token, *service_security, *command, *subbiz;
    server_message_callback callback;
    long dropped_requests;
} link;

static void keep(char **field, const char *value)
{
    free(*field);
    *field = value != NULL ? strdup(value) : NULL;
}

EXPORT void klink_config(const klink_set *set)
{
    keep(&link.kpn, set->kpn);
    keep(&link.kpf, set->kpf);
    keep(&link.sub_biz, set->sub_biz);
    keep(&link.log_path, set->log_path);
    keep(&link.domain, set->domain);
    keep(&link.ip, set->ip);
    keep(&link.port, set->port);
    link.log_enable = set->log_enable;
}

/* Starts a session; the connection to the servers of the configuration cannot be made from here. */
EXPORT void klink_init(const char *uid, const char *service_token, const char *service_security, const char *command,
                       const char *subbiz)
{
    keep(&link.uid, uid);
    keep(&link.service_token, service_token);
    keep(&link.service_security, service_security);
    keep(&link.command, command);
    keep(&link.subbiz, subbiz);
}

EXPORT void register_server_message(server_message_callback callback)
{
    link.callback = callback;
}

EXPORT void send_request_data(const char *request)
{
    link.dropped_requests++;
}

EXPORT void klink_close(void)
{
    keep(&link.uid, NULL);
    keep(&link.service_token, NULL);
    keep(&link.service_security, NULL);
    keep(&link.command, NULL);
    keep(&link.subbiz, NULL);
}
