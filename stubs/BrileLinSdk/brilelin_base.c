/*
 * Stand-in for BrileLinBase.dll of the camera SDK, which is not on these machines. It is not the
 * SDK: it simulates five cameras (GigE mono, USB3 colour, USB3 line scan, Camera Link, CoaXPress)
 * and computes every answer from its input. It also holds what both libraries share: the devices,
 * their feature nodes, the frame producer and payload images.
 */
#include "brilelin_stub.h"
#include <arpa/inet.h>
#include <errno.h>
#include <math.h>
#include <stdarg.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define STUB_DRIVER_VERSION 0x01000000u

/* an address as the SDK stores it: its bytes in network order, on a little-endian host */
#define IP(a, b, c, d) ((uint32_t)(a) | (uint32_t)(b) << 8 | (uint32_t)(c) << 16 | (uint32_t)(d) << 24)

static Camera g_cams[] = {
    { TL_GIGE, DEV_2D, "BL-G640M", "GE0001", 640, 480, PIX_MONO8, IP(169, 254, 1, 10), IP(255, 255, 0, 0), 0, 0 },
    { TL_USB3, DEV_2D, "BL-U800C", "U30002", 800, 600, PIX_RGB8, 0, 0, 0, 0 },
    { TL_USB3, DEV_LS, "BL-U2KL", "LS0003", 2048, 4096, PIX_MONO8, 0, 0, 0, 0 },
    { TL_CL, DEV_2D, "BL-CL1K", "CL0004", 1024, 768, PIX_MONO8, 0, 0, 0, 0 },
    { TL_CXP, DEV_2D, "BL-CXP1K", "CX0005", 1024, 1024, PIX_MONO8, 0, 0, 0, 0 },
};
#define CAM_COUNT (int)(sizeof g_cams / sizeof g_cams[0])

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static Device *g_live[256]; /* handles between CreateDevice and DeleteDevice */
static char g_logPath[1024];

static const EnumEntry ON_OFF[] = { { "Off", 0 }, { "On", 1 }, { 0, 0 } };
static const EnumEntry SELECTORS[] = { { "FrameStart", 0 }, { "FrameBurstStart", 1 }, { 0, 0 } };
static const EnumEntry SOURCES[] = { { "Software", 0 }, { "Line1", 1 }, { 0, 0 } };
static const EnumEntry MONO_FORMATS[] = { { "Mono8", PIX_MONO8 }, { "Mono12", PIX_MONO12 }, { 0, 0 } };
static const EnumEntry COLOR_FORMATS[] = { { "RGB8", PIX_RGB8 }, { "BGR8", PIX_BGR8 }, { "BayerRG8", PIX_BAYERRG8 },
                                           { "Mono8", PIX_MONO8 }, { 0, 0 } };
static const EnumEntry TAPS[] = { { "Geometry_1X_1Y", 0 }, { "Geometry_1X2_1Y", 1 }, { 0, 0 } };

uint64_t bl_now_us(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (uint64_t)t.tv_sec * 1000000u + (uint64_t)t.tv_nsec / 1000u;
}

void bl_log(const char *fmt, ...)
{
    pthread_mutex_lock(&g_lock);
    if (g_logPath[0]) {
        char file[1100];
        snprintf(file, sizeof file, "%s/BrileLinSdk.log", g_logPath);
        FILE *f = fopen(file, "a");
        if (f) {
            va_list ap;
            va_start(ap, fmt);
            fprintf(f, "[%llu] ", (unsigned long long)bl_now_us());
            vfprintf(f, fmt, ap);
            fputc('\n', f);
            va_end(ap);
            fclose(f);
        }
    }
    pthread_mutex_unlock(&g_lock);
}

Device *bl_device(void *h)
{
    Device *found = NULL;
    pthread_mutex_lock(&g_lock);
    for (int i = 0; h && i < 256; i++)
        if (g_live[i] == h) found = h;
    pthread_mutex_unlock(&g_lock);
    return found;
}

Node *bl_node(Device *d, int xml, const char *name)
{
    for (int i = 0; name && i < d->nodeCount; i++)
        if (d->nodes[i].xml == xml && strcmp(d->nodes[i].name, name) == 0) return &d->nodes[i];
    return NULL;
}

int64_t bl_int(Device *d, const char *name)
{
    Node *n = bl_node(d, XML_CAMERA, name);
    return n ? n->ival : 0;
}

double bl_float(Device *d, const char *name)
{
    Node *n = bl_node(d, XML_CAMERA, name);
    return n ? n->fval : 0;
}

/* an area camera reads a line in 20 us, a line-scan camera exposes each line in turn */
double bl_frame_period_us(Device *d)
{
    double exposure = bl_float(d, "ExposureTime"), lines = (double)bl_int(d, "Height");
    if (d->cam->devType == DEV_LS) return lines * (exposure > 20 ? exposure : 20);
    return exposure > lines * 20 ? exposure : lines * 20;
}

static Node *add(Device *d, const char *name, int type, int xml, int access)
{
    Node *n = &d->nodes[d->nodeCount++];
    memset(n, 0, sizeof *n);
    n->name = name;
    n->type = type;
    n->xml = xml;
    n->access = access;
    return n;
}

static void add_int(Device *d, const char *name, int64_t val, int64_t min, int64_t max, int64_t inc)
{
    Node *n = add(d, name, NODE_INT, XML_CAMERA, ACC_RW);
    n->ival = val, n->imin = min, n->imax = max, n->iinc = inc;
}

static void add_float(Device *d, const char *name, int access, double val, double min, double max, double inc)
{
    Node *n = add(d, name, NODE_FLOAT, XML_CAMERA, access);
    n->fval = val, n->fmin = min, n->fmax = max, n->finc = inc;
}

static void add_enum(Device *d, const char *name, int xml, const EnumEntry *entries, int64_t val)
{
    add(d, name, NODE_ENUM, xml, ACC_RW)->entries = entries;
    d->nodes[d->nodeCount - 1].ival = val;
}

static void add_nodes(Device *d)
{
    Camera *c = d->cam;
    int ls = c->devType == DEV_LS, color = c->pixelFormat != PIX_MONO8;
    add_int(d, "Width", c->sensorW, 16, c->sensorW, 2);
    add_int(d, "Height", ls ? 512 : c->sensorH, 16, c->sensorH, 2);
    add_int(d, "OffsetX", 0, 0, 0, 8);
    add_int(d, "OffsetY", 0, 0, 0, 2);
    add_enum(d, "PixelFormat", XML_CAMERA, color ? COLOR_FORMATS : MONO_FORMATS, c->pixelFormat);
    add_float(d, "ExposureTime", ACC_RW, ls ? 50 : 5000, 20, 1000000, 1);
    if (c->tl == TL_USB3 && !ls)
        add_int(d, "Gain", 10, 10, 100, 1); /* tenths of the linear gain */
    else
        add_float(d, "Gain", ACC_RW, 0, 0, 24, 0.1); /* dB */
    add_float(d, ls ? "AcquisitionMaxLineRate" : c->tl == TL_USB3 ? "AcquisitionActualFrameRate" : "ResultingFrameRate",
              ACC_RO, 0, 0, 1e6, 0);
    add_enum(d, "TriggerMode", XML_CAMERA, ON_OFF, 0);
    add_enum(d, "TriggerSelector", XML_CAMERA, SELECTORS, 0);
    add_enum(d, "TriggerSource", XML_CAMERA, SOURCES, 0);
    add(d, "TriggerSoftware", NODE_CMD, XML_CAMERA, ACC_WO);
    add(d, "ReverseX", NODE_BOOL, XML_CAMERA, ACC_RW)->vis = 1;
    add(d, "DeviceUserID", NODE_STRING, XML_CAMERA, ACC_RW)->vis = 1;
    snprintf(add(d, "DeviceModelName", NODE_STRING, XML_CAMERA, ACC_RO)->sval, 64, "%s", c->model);
    snprintf(add(d, "StreamID", NODE_STRING, XML_DS, ACC_RO)->sval, 64, "%s-Stream0", c->serial);
    add(d, "StreamDeliveredFrameCount", NODE_INT, XML_DS, ACC_RO);
    d->xmlMask = 1 << XML_CAMERA | 1 << XML_DS;
    if (c->tl == TL_CL || c->tl == TL_CXP) {
        add_enum(d, "DeviceTapGeometry", XML_CARD, TAPS, 0);
        d->xmlMask |= 1 << XML_CARD;
    }
}

/* ---- frames ---- */

static void deadline_in_us(struct timespec *t, uint64_t us)
{
    uint64_t at = bl_now_us() + us;
    t->tv_sec = (time_t)(at / 1000000u);
    t->tv_nsec = (long)(at % 1000000u) * 1000;
}

static void fire_event(Device *d, uint64_t id)
{
    EventCb cb = d->eventCb;
    void *user = d->eventUser;
    if (!cb) return;
    Event e = { id, bl_now_us(), NULL, 0 };
    pthread_mutex_unlock(&d->lock);
    cb(&e, user);
    pthread_mutex_lock(&d->lock);
}

/* The camera: free running at its frame rate, or one frame per software trigger. Frames go to the
 * payload callback when one is registered, else into the queue while a buffer is free. */
static void *producer(void *arg)
{
    Device *d = arg;
    struct timespec next;
    pthread_mutex_lock(&d->lock);
    int generation = d->generation;
    deadline_in_us(&next, (uint64_t)bl_frame_period_us(d));
    while (d->grabbing && generation == d->generation) {
        if (bl_int(d, "TriggerMode") == 1) {
            if (d->triggers == 0) {
                pthread_cond_wait(&d->cond, &d->lock);
                continue;
            }
            d->triggers--;
        } else {
            if (pthread_cond_timedwait(&d->cond, &d->lock, &next) != ETIMEDOUT) continue;
            deadline_in_us(&next, (uint64_t)bl_frame_period_us(d));
        }
        Frame f = { ++d->produced, bl_now_us(), (int)bl_int(d, "Width"), (int)bl_int(d, "Height"),
                    (int)bl_int(d, "OffsetX"), (int)bl_int(d, "OffsetY"), (int)bl_int(d, "PixelFormat"),
                    bl_node(d, XML_CAMERA, "ReverseX")->ival != 0, bl_float(d, "ExposureTime"), 1 };
        Node *gain = bl_node(d, XML_CAMERA, "Gain");
        f.gain = gain->type == NODE_INT ? gain->ival / 10.0 : pow(10, gain->fval / 20);
        if (d->payloadCb) {
            PayloadCb cb = d->payloadCb;
            void *user = d->payloadUser;
            int autoFree = d->autoFree;
            Payload *p = bl_make_payload(d, &f);
            d->delivered++;
            pthread_mutex_unlock(&d->lock);
            cb(p, user);
            if (autoFree) bl_free_payload(p);
            pthread_mutex_lock(&d->lock);
            continue;
        }
        if (d->strategy != STRATEGY_ONEBYONE) d->queued = 0; /* only the newest frame is kept */
        if (d->outstanding + (uint32_t)d->queued < d->bufferCount && d->queued < QUEUE_MAX) {
            d->queue[d->queued++] = f;
            pthread_cond_broadcast(&d->cond);
        } else {
            d->thrown++;
            fire_event(d, EVENT_FRAME_SKIP);
        }
    }
    pthread_mutex_unlock(&d->lock);
    return NULL;
}

void bl_start_grab(Device *d)
{
    d->grabbing = 1;
    d->generation++;
    d->queued = 0;
    d->triggers = 0;
    pthread_create(&d->producer, NULL, producer, d);
}

void bl_stop_grab(Device *d)
{
    pthread_t producer = d->producer;
    if (!d->grabbing) return;
    d->grabbing = 0;
    pthread_cond_broadcast(&d->cond);
    if (!pthread_equal(pthread_self(), producer)) {
        pthread_mutex_unlock(&d->lock); /* another thread may start grabbing meanwhile */
        pthread_join(producer, NULL);
        pthread_mutex_lock(&d->lock);
    }
    d->queued = 0;
}

static int bytes_per_pixel(int pix)
{
    return pix == PIX_MONO12 ? 2 : pix == PIX_RGB8 || pix == PIX_BGR8 ? 3 : 1;
}

/* A moving diagonal ramp in red (and grey), with green and blue following x and y, whose
 * brightness follows exposure (5000 us is 1) and gain. */
Payload *bl_make_payload(Device *d, const Frame *f)
{
    Payload *p = calloc(1, sizeof *p);
    int bpp = bytes_per_pixel(f->pix);
    p->dev = d;
    p->frame = *f;
    p->size = (size_t)f->w * f->h * bpp;
    p->data = malloc(p->size ? p->size : 1);
    p->chunkId = f->id;
    p->chunkTime = f->timestamp;
    double k = f->exposure / 5000.0 * f->gain;
    for (int y = 0; y < f->h; y++)
        for (int x = 0; x < f->w; x++) {
            int sx = (f->reverse ? f->w - 1 - x : x) + f->offx, sy = y + f->offy;
            double v[3] = { (double)((sx / 2 + sy / 2 + 3 * (int)f->id) & 0xFF), sx * 255.0 / d->cam->sensorW,
                            sy * 255.0 / d->cam->sensorH };
            uint8_t c[3];
            for (int i = 0; i < 3; i++) c[i] = (uint8_t)(v[i] * k > 255 ? 255 : v[i] * k);
            uint8_t *px = p->data + ((size_t)y * f->w + x) * bpp;
            if (f->pix == PIX_MONO12) {
                double m = v[0] * 16 * k > 4095 ? 4095 : v[0] * 16 * k;
                px[0] = (uint8_t)((int)m & 0xFF), px[1] = (uint8_t)((int)m >> 8);
            } else if (f->pix == PIX_RGB8) {
                px[0] = c[0], px[1] = c[1], px[2] = c[2];
            } else if (f->pix == PIX_BGR8) {
                px[0] = c[2], px[1] = c[1], px[2] = c[0];
            } else if (f->pix == PIX_BAYERRG8) {
                px[0] = c[(y & 1) + (x & 1)]; /* R G / G B */
            } else {
                px[0] = c[0];
            }
        }
    d->outstanding++;
    d->bytes += p->size;
    return p;
}

void bl_free_payload(Payload *p)
{
    pthread_mutex_lock(&p->dev->lock);
    if (p->dev->outstanding) p->dev->outstanding--;
    pthread_mutex_unlock(&p->dev->lock);
    free(p->data);
    free(p);
}

/* ---- the BrileLinBase.dll calls ---- */

API uint32_t BrileLinGetDriverVersion(void)
{
    return STUB_DRIVER_VERSION;
}

API uint32_t BrileLinSetSDKLogPath(const char *path)
{
    struct stat st;
    if (!path || stat(path, &st) != 0 || !S_ISDIR(st.st_mode)) return BL_E_PARAM_INVALID;
    pthread_mutex_lock(&g_lock);
    snprintf(g_logPath, sizeof g_logPath, "%s", path);
    pthread_mutex_unlock(&g_lock);
    bl_log("log path set to %s", path);
    return BL_OK;
}

static void fill_info(const Camera *c, DevInfo *info)
{
    memset(info, 0, sizeof *info);
    info->eTLType = c->tl;
    info->eDevType = c->devType;
    if (c->tl == TL_GIGE) {
        GigEInfo *g = (GigEInfo *)info->unDevInfo;
        snprintf(g->aucName, 64, "%s_%s", c->model, c->serial);
        snprintf(g->aucManufactureName, 32, "BrileLin");
        snprintf(g->aucModelName, 32, "%s", c->model);
        snprintf(g->aucVersion, 32, "1.0");
        snprintf(g->aucSerialNumber, 16, "%s", c->serial);
        memcpy(g->aucDeviceMac, "\x02\x00\x00\x00\x00\x01", 6);
        g->uDeviceIp = c->ip, g->uDeviceSubnetMask = c->mask, g->uDeviceGateway = c->gateway;
        g->uAdapterIp = (c->ip & c->mask) | IP(0, 0, 0, 1), g->uAdapterMask = c->mask;
        snprintf(g->aucAdapterName, 260, "stub0");
    } else if (c->tl == TL_USB3) {
        Usb3Info *u = (Usb3Info *)info->unDevInfo;
        snprintf(u->aucName, 64, "%s_%s", c->model, c->serial);
        snprintf(u->aucManufactureName, 64, "BrileLin");
        snprintf(u->aucModelName, 64, "%s", c->model);
        snprintf(u->aucVersion, 64, "1.0");
        snprintf(u->aucSerialNumber, 64, "%s", c->serial);
        snprintf(u->aucUsb3Version, 64, "3.0");
    } else if (c->tl == TL_CL) {
        CLInfo *l = (CLInfo *)info->unDevInfo;
        snprintf(l->aucCardName, 64, "BL-CLCARD");
        snprintf(l->aucCardSerialNumber, 64, "CARD-%s", c->serial);
        snprintf(l->aucCamModel, 64, "%s", c->model);
        snprintf(l->aucCamSerialNumber, 64, "%s", c->serial);
        l->uCamBaud = 9600;
    } else {
        snprintf((char *)info->unDevInfo, 64, "%s", c->serial); /* the CXP info is opaque: serial first */
    }
}

API uint32_t BrileLinDiscoverDevices(uint32_t mask, DevInfoList *list)
{
    if (!list) return BL_E_PARAM_INVALID;
    list->uCount = 0;
    pthread_mutex_lock(&g_lock);
    for (int i = 0; i < CAM_COUNT; i++)
        if (g_cams[i].tl & mask) fill_info(&g_cams[i], &list->astDevInfo[list->uCount++]);
    pthread_mutex_unlock(&g_lock);
    bl_log("discovered %u devices for mask 0x%x", list->uCount, mask);
    return BL_OK;
}

static int contiguous_mask(uint32_t m)
{
    uint32_t h = ntohl(m);
    return h != 0 && ((~h + 1) & ~h) == 0;
}

API uint32_t BrileLinGigESetDeviceIp(const char *sn, uint32_t ip, uint32_t mask, uint32_t gateway)
{
    if (!sn) return BL_E_PARAM_INVALID;
    uint32_t ret = BL_E_NOT_FOUND;
    pthread_mutex_lock(&g_lock);
    for (int i = 0; i < CAM_COUNT; i++) {
        Camera *c = &g_cams[i];
        if (c->tl != TL_GIGE || strcmp(c->serial, sn) != 0) continue;
        if (c->openedBy)
            ret = BL_E_OCCUPANCY;
        else if (!contiguous_mask(mask) || (ip & ~mask) == 0 || (ip | mask) == 0xFFFFFFFFu ||
                 (gateway && (gateway & mask) != (ip & mask)))
            ret = BL_E_MODIFY_IP_ADDRESS_FAILED;
        else
            c->ip = ip, c->mask = mask, c->gateway = gateway, ret = BL_OK;
    }
    pthread_mutex_unlock(&g_lock);
    bl_log("set address of %s: %u", sn, ret);
    return ret;
}

API uint32_t BrileLinGigESetDeviceIpEx(const char *sn, const char *ip, const char *mask, const char *gateway)
{
    struct in_addr a, m, g = { 0 };
    if (!ip || !mask || inet_pton(AF_INET, ip, &a) != 1 || inet_pton(AF_INET, mask, &m) != 1 ||
        (gateway && *gateway && inet_pton(AF_INET, gateway, &g) != 1))
        return BL_E_PARAM_INVALID;
    return BrileLinGigESetDeviceIp(sn, a.s_addr, m.s_addr, g.s_addr);
}

static const char *info_serial(const DevInfo *info)
{
    if (info->eTLType == TL_GIGE) return ((const GigEInfo *)info->unDevInfo)->aucSerialNumber;
    if (info->eTLType == TL_USB3) return ((const Usb3Info *)info->unDevInfo)->aucSerialNumber;
    if (info->eTLType == TL_CL) return ((const CLInfo *)info->unDevInfo)->aucCamSerialNumber;
    return (const char *)info->unDevInfo;
}

API uint32_t BrileLinCreateDevice(const DevInfo *info, void **handle)
{
    if (!info || !handle) return BL_E_PARAM_INVALID;
    Camera *cam = NULL;
    for (int i = 0; i < CAM_COUNT; i++)
        if (g_cams[i].tl == info->eTLType && strncmp(g_cams[i].serial, info_serial(info), 16) == 0) cam = &g_cams[i];
    if (!cam) return BL_E_NOT_FOUND;
    Device *d = calloc(1, sizeof *d);
    d->cam = cam;
    pthread_mutex_init(&d->lock, NULL);
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&d->cond, &attr);
    d->strategy = STRATEGY_ONEBYONE, d->timeout = 1000, d->bufferCount = 8;
    add_nodes(d);
    uint32_t ret = BL_E_CREATE_FAILED;
    pthread_mutex_lock(&g_lock);
    for (int i = 0; i < 256 && ret != BL_OK; i++)
        if (!g_live[i]) g_live[i] = d, ret = BL_OK;
    pthread_mutex_unlock(&g_lock);
    if (ret != BL_OK) {
        free(d);
        return ret;
    }
    *handle = d;
    bl_log("created device %s", cam->serial);
    return BL_OK;
}

/* Closes the device if it is still open. The memory is not freed, so that a stale handle used on
 * another thread never points at freed memory; the stand-in lives only as long as a test run. */
API uint32_t BrileLinDeleteDevice(void *h)
{
    Device *d = bl_device(h);
    if (!d) return BL_E_INCORRECT_INIT_OBJECT;
    pthread_mutex_lock(&d->lock);
    bl_stop_grab(d);
    if (d->record) fclose(d->record), d->record = NULL;
    pthread_mutex_lock(&g_lock);
    if (d->opened) d->cam->openedBy = 0, d->opened = 0;
    for (int i = 0; i < 256; i++)
        if (g_live[i] == d) g_live[i] = NULL;
    pthread_mutex_unlock(&g_lock);
    pthread_mutex_unlock(&d->lock);
    bl_log("deleted device %s", d->cam->serial);
    return BL_OK;
}

API uint32_t BrileLinRegisterEventCallback(void *h, EventCb cb, void *user)
{
    Device *d = bl_device(h);
    if (!d) return BL_E_INCORRECT_INIT_OBJECT;
    pthread_mutex_lock(&d->lock);
    d->eventCb = cb, d->eventUser = user;
    pthread_mutex_unlock(&d->lock);
    return BL_OK;
}

API uint32_t BrileLinRegisterPayloadCallback(void *h, PayloadCb cb, void *user, uint8_t autoFree)
{
    Device *d = bl_device(h);
    if (!d) return BL_E_INCORRECT_INIT_OBJECT;
    pthread_mutex_lock(&d->lock);
    d->payloadCb = cb, d->payloadUser = user, d->autoFree = autoFree;
    pthread_mutex_unlock(&d->lock);
    return BL_OK;
}
