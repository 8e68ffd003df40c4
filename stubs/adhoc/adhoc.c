/* Stand-in for the native "adhoc" plug-in that src/NetworkManager.cs imports with DllImport: the
   handheld's ad-hoc wireless matching, which cannot be had here. This device's radio is kept in this
   process. Other devices in range are added with AdhocStandInAddPeer (a host or a client matching on
   a port) and answer as real ones do: a peer client asks a started host on its port to join, a peer
   host accepts a client that selects it. The init result reaches the registered callback (event 0,
   0 = ad-hoc mode on) and matching events reach the message queue on the next PrxAdhocUpdate or
   SelectTarget. AdhocStandInLog lists the calls made; the C# side is stubs/adhoc/AdhocStandIn.cs. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int (*adhoc_callback)(int eventtype, int ipaddr, int optlen, void *optdata);
typedef struct { int eventdata, message_ipaddr, optlen; void *optdata; } PluginMessage;

enum { MODE_HOST = 1, MODE_CLIENT = 2, EV_REQUEST = 2, EV_ESTABLISHED = 7, MAXN = 16 };

static adhoc_callback callback;
static int available = 1, init_pending, radio_on, matching_ready;
static struct { int used, mode, port, started; } ctx[MAXN];
static struct { int ip, mode, port, asked, joined; } peer[MAXN];
static int peers;
static PluginMessage queue[64];
static int queued;
static char log_text[8192];

static void note(const char *fmt, int a, int b)
{
    size_t n = strlen(log_text);
    if (n < sizeof log_text - 64) snprintf(log_text + n, sizeof log_text - n, fmt, a, b);
}

static void note_ip(const char *what, int id, int ip)
{
    size_t n = strlen(log_text);
    if (n < sizeof log_text - 64)
        snprintf(log_text + n, sizeof log_text - n, "%s %d %d.%d.%d.%d\n", what, id, ip & 255, (ip >> 8) & 255, (ip >> 16) & 255, (ip >> 24) & 255);
}

static void post(int event, int ip)
{
    if (queued < 64) { PluginMessage m = { event, ip, 0, NULL }; queue[queued++] = m; }
}

static int valid(int id) { return id >= 1 && id <= MAXN && ctx[id - 1].used; }

void RegisterAdhocEventCallback(adhoc_callback cb) { callback = cb; }

int PrxAdhocInit(void) { note("init\n", 0, 0); init_pending = 1; return 1; }

int PrxAdhocUpdate(void)
{
    if (init_pending && callback) { init_pending = 0; radio_on = available; callback(0, available ? 0 : 1, 0, NULL); }
    for (int i = 0; i < MAXN; i++)
        if (ctx[i].used && ctx[i].started && ctx[i].mode == MODE_HOST)
            for (int p = 0; p < peers; p++)
                if (peer[p].mode == MODE_CLIENT && peer[p].port == ctx[i].port && !peer[p].asked)
                { peer[p].asked = 1; post(EV_REQUEST, peer[p].ip); }
    return 1;
}

int PrxAdhocMatchingInit(void) { matching_ready = available; return available ? 0 : -1; }

int PrxAdhocMatchingCreate(int mode, int maxnum, int port, int rxbuflen, int hello, int keepalive, int initcount, int rexmt)
{
    if (!matching_ready || mode < MODE_HOST || mode > 3 || maxnum < 2 || port <= 0 || port > 65535) return -1;
    for (int i = 0; i < MAXN; i++)
        if (!ctx[i].used)
        {
            ctx[i].used = 1; ctx[i].mode = mode; ctx[i].port = port; ctx[i].started = 0;
            note("create %d port=%d\n", i + 1, port);
            return i + 1;
        }
    return -1;
}

int PrxAdhocMatchingStart(int id, int priority, int stack, int affinity)
{
    if (!valid(id)) return -1;
    ctx[id - 1].started = 1;
    note("start %d\n", id, 0);
    return 0;
}

int PrxAdhocMatchingStop(int id) { if (!valid(id)) return -1; ctx[id - 1].started = 0; note("stop %d\n", id, 0); return 0; }

int PrxAdhocMatchingDelete(int id) { if (!valid(id)) return -1; ctx[id - 1].used = 0; note("delete %d\n", id, 0); return 0; }

/* The hosts a started client hears on its port; before a client is started, every host the radio hears
   once it is in ad-hoc mode (the game reads the list on the frame its client starts). The caller's
   `out int[]` takes one element, so the first host heard comes first. */
int PrxGetAdhocServers(int **servers, int maxservers)
{
    int n = 0, client = 0, *list = calloc(maxservers > 0 ? maxservers : 1, sizeof(int));
    for (int i = 0; i < MAXN; i++)
        if (ctx[i].used && ctx[i].started && ctx[i].mode == MODE_CLIENT)
        {
            client = 1;
            for (int p = 0; p < peers && n < maxservers; p++)
                if (peer[p].mode == MODE_HOST && peer[p].port == ctx[i].port) list[n++] = peer[p].ip;
        }
    for (int p = 0; !client && radio_on && p < peers && n < maxservers; p++)
        if (peer[p].mode == MODE_HOST) list[n++] = peer[p].ip;
    *servers = list;
    return n;
}

/* A host accepts a client that asked; a client asks a host, which accepts. Both ends are then joined. */
int PrxAdhocMatchingSelectTarget(int id, int ip, int optlen, void *opt)
{
    if (!valid(id) || !ctx[id - 1].started) return -1;
    for (int p = 0; p < peers; p++)
        if (peer[p].ip == ip && peer[p].port == ctx[id - 1].port
            && (ctx[id - 1].mode == MODE_HOST ? peer[p].mode == MODE_CLIENT && peer[p].asked : peer[p].mode == MODE_HOST))
        {
            peer[p].joined = 1;
            note_ip("select", id, ip);
            post(EV_ESTABLISHED, ip);
            return 0;
        }
    return -1;
}

int PrxAdhocMatchingCancelTarget(int id, int ip, int optlen, void *opt)
{
    for (int p = 0; p < peers; p++) if (peer[p].ip == ip) peer[p].joined = 0;
    return valid(id) ? 0 : -1;
}

int PrxAdhocMatchingSendData(int id, int ip, int size, void *data)
{
    for (int p = 0; p < peers; p++) if (valid(id) && peer[p].ip == ip && peer[p].joined) return 0;
    return -1;
}

int PrxAdhocMatchingAbortSendData(int id, int ip) { return valid(id) ? 0 : -1; }

int PrxHasMessage(void) { return queued > 0; }

int PrxGetFirstMessage(PluginMessage *msg)
{
    if (queued == 0) return 0;
    *msg = queue[0];
    return 1;
}

int PrxRemoveFirstMessage(void)
{
    if (queued == 0) return 0;
    memmove(queue, queue + 1, --queued * sizeof(PluginMessage));
    return 1;
}

/* ---- the stand-in's own controls ---- */

void AdhocStandInReset(void)
{
    callback = NULL; available = 1; init_pending = radio_on = matching_ready = peers = queued = 0;
    memset(ctx, 0, sizeof ctx); memset(peer, 0, sizeof peer); log_text[0] = 0;
}

void AdhocStandInSetAvailable(int on) { available = on; }

void AdhocStandInAddPeer(int ip, int mode, int port)
{
    if (peers < MAXN) { peer[peers].ip = ip; peer[peers].mode = mode; peer[peers].port = port; peer[peers].asked = peer[peers].joined = 0; peers++; }
}

const char *AdhocStandInLog(void) { return log_text; }
