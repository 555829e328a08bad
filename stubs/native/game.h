/* Stand-in for the native `game` library: shared declarations. */
#ifndef GAME_STUB_H
#define GAME_STUB_H
#include <stdint.h>
#include <stddef.h>
#include <uchar.h>

/* Mirrors Dalrovik.Platform.Core.PlatformErrorInternal (sequential: int code; char* message).
   A returned error is malloc'ed, and so is its message: the marshaller frees both. */
typedef struct { int32_t code; char *message; } PlatformErrorInternal;

/* Constants of the stand-in: the application's id and version. */
#define APP_ID "com.example.game"
#define APP_VERSION "1.0.0"

/* Callback shapes shared by several services: (h, error), (h, len, bytes), (h, n, names). */
typedef void (*RespCb)(void *h, PlatformErrorInternal *e);
typedef void (*BytesCb)(void *h, int32_t len, const char *bytes);
typedef void (*NamesCb)(void *h, int32_t n, const char **names);

#pragma GCC visibility push(hidden)
/* Errors: err_new is malloc'ed (for returns), err_at fills a caller's struct (for callbacks). */
PlatformErrorInternal *err_new(int code, const char *msg);
PlatformErrorInternal *err_at(PlatformErrorInternal *e, int code, const char *msg);
char *sdup(const char *s);                    /* malloc'ed copy, "" for NULL */
char *u16(const char16_t *s, int n);          /* malloc'ed UTF-8 of n UTF-16 units */
void ev_add(const char *fmt, ...);            /* keeps an event and prints it on one line */
void show(const char *fmt, ...);              /* prints what a device UI would show */
int ui_answer(int buttons);                   /* the button chosen among `buttons` */
const char *device_id(void);                  /* this machine's id */
const char *user_name(void);                  /* this machine's user */

/* Growable text buffer for building JSON and lines. */
typedef struct { char *s; size_t n, cap; } Buf;
void bput(Buf *b, const char *fmt, ...);
void bstr(Buf *b, const char *s);             /* a JSON string literal */
void bkv(Buf *b, int n, const char **k, const char **v); /* " k=v" pairs */
void bend(Buf *b);                            /* drops a trailing ',' */
void bcb(Buf *b, void *h, BytesCb cb);        /* hands the text to cb and frees it */

/* Tolerant scanner for a flat JSON array of flat objects: calls fn once per member. */
void json_each(const char *js, void (*fn)(void *ctx, int obj, const char *key, const char *val), void *ctx);

/* Sign-in state shared by the social services and error reports. */
int gg_logged_in(void);
int fb_logged_in(void);
#pragma GCC visibility pop
#endif
