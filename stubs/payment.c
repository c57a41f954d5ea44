/* Stand-in for the native Milenor library's payment part and the store behind it: a plain
 * billing stand-in. It answers unpaid; only _milenor_stub_payment_set_paid, which a test alone
 * calls, switches it to paid. Answers go back synchronously through the callbacks handed in.
 * The int ABI hands addresses over as int, so every address it answers with lies below 2 GiB. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>

typedef void (*SuccessHandler)(int ptr); /* also the progress handler */
typedef void (*CompleteHandler)(int result);
typedef void (*ErrorHandler)(int error, int ptr);
typedef void (*CodeRedeemHandler)(int response, int code, int voucher);
typedef void (*VerifySuccessHandler)(int ptr, int timeout);

/* MilenorPayment's PaymentError, PurchaseStatus, RestoreType, SourceType, CodeStatus, RewardStatus */
enum { ERROR_PRODUCT_NOT_FOUND = -8, ERROR_NOT_INITIALIZED = -16, ERROR_NULL_PARAMETER = -20 };
enum { PURCHASE_SUCCEEDED = 0, PURCHASE_FAILED = 1, PURCHASE_RESTORED = 5 };
enum { USER_INITIATED_RESTORE = 1 };
enum { SOURCE_PURCHASE = 0, SOURCE_CODES = 3 };
enum { CODE_OK = 0, CODE_NOT_FOUND = -1 };
enum { REWARD_OTHER_ERROR = -10 };

typedef struct { int status; const char *transactionID, *productID, *receiptID, *statusString; } Purchase;

/* A kept purchase (id: its transaction) or voucher. */
struct item {
	char id[32];
	char *productId, *sourceId;
	int sourceType;
	struct item *next;
};

static const char *PROVIDER = "milenor-stand-in-store";
static int g_initialized, g_paid, g_count;
static char *g_catalog;
static struct item *g_purchases, *g_vouchers;

#define ARENA_SIZE (1 << 20)
static char *g_arena;
static size_t g_arena_used;

/* Answers are read before the call that made them returns, so the arena starts over when full. */
static void *low_alloc(size_t size)
{
	uintptr_t hint;
	for (hint = 0x10000000; !g_arena && hint < 0x80000000u; hint += ARENA_SIZE) {
		void *p = mmap((void *)hint, ARENA_SIZE, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
		if (p == (void *)hint)
			g_arena = p;
		else if (p != MAP_FAILED)
			munmap(p, ARENA_SIZE);
	}
	size = (size + 15) & ~(size_t)15;
	if (g_arena_used + size > ARENA_SIZE)
		g_arena_used = 0;
	g_arena_used += size;
	return g_arena + g_arena_used - size;
}

static int low_string(const char *s)
{
	return s ? (int)(intptr_t)strcpy(low_alloc(strlen(s) + 1), s) : 0;
}

static int low_purchase(int status, const char *transactionID, const char *productID, const char *statusString)
{
	Purchase *p = low_alloc(sizeof *p);
	p->status = status;
	p->transactionID = p->receiptID = transactionID;
	p->productID = productID;
	p->statusString = statusString;
	return (int)(intptr_t)p;
}

static struct item *add_item(struct item **list, const char *prefix, const char *productId, int sourceType, const char *sourceId)
{
	struct item *i = calloc(1, sizeof *i);
	snprintf(i->id, sizeof i->id, "%s%d", prefix, ++g_count);
	i->productId = strdup(productId ? productId : "");
	i->sourceId = strdup(sourceId ? sourceId : "");
	i->sourceType = sourceType;
	i->next = *list;
	*list = i;
	return i;
}

static void write_vouchers(char *buf, int length)
{
	struct item *v;
	int n = snprintf(buf, length, "[");
	for (v = g_vouchers; v && n < length; v = v->next)
		n += snprintf(buf + n, length - n, "%s{\"voucherId\":\"%s\",\"productId\":\"%s\",\"isConsumable\":true,\"sourceType\":%d,\"sourceId\":\"%s\"}",
			v == g_vouchers ? "" : ",", v->id, v->productId, v->sourceType, v->sourceId);
	if (n < length)
		snprintf(buf + n, length - n, "]");
}

static void report_kept_purchases(SuccessHandler progress)
{
	struct item *p;
	for (p = g_purchases; p; p = p->next)
		progress(low_purchase(PURCHASE_RESTORED, p->id, p->productId, "restored"));
}

static int initialize(SuccessHandler success, SuccessHandler progress, ErrorHandler error, const char *jsonCatalog, const char *bundleId)
{
	char message[256];
	if (!bundleId || !*bundleId) {
		error(ERROR_NULL_PARAMETER, low_string("bundleId is null or empty"));
		return 0;
	}
	free(g_catalog);
	g_catalog = strdup(jsonCatalog ? jsonCatalog : "[]");
	g_initialized = 1;
	report_kept_purchases(progress);
	snprintf(message, sizeof message, "%s initialized with provider %s", bundleId, PROVIDER);
	success(low_string(message));
	return 1;
}

int _milenor_payment_initialize(SuccessHandler success, SuccessHandler progress, ErrorHandler error, const char *bundleId)
{
	return initialize(success, progress, error, NULL, bundleId);
}

int _milenor_payment_initialize_local(SuccessHandler success, SuccessHandler progress, ErrorHandler error, const char *jsonCatalog, const char *bundleId)
{
	return initialize(success, progress, error, jsonCatalog, bundleId);
}

void _milenor_payment_destroy(void)
{
	g_initialized = 0;
	free(g_catalog);
	g_catalog = NULL;
}

int _milenor_payment_restore(CompleteHandler complete, SuccessHandler progress)
{
	if (!g_initialized)
		return 0;
	report_kept_purchases(progress);
	complete(1);
	return 1;
}

int _milenor_payment_fetch(SuccessHandler success, ErrorHandler error)
{
	char *wallet;
	if (!g_initialized) {
		error(ERROR_NOT_INITIALIZED, low_string("not initialized"));
		return 0;
	}
	wallet = low_alloc(ARENA_SIZE / 4);
	write_vouchers(wallet, ARENA_SIZE / 4);
	success((int)(intptr_t)wallet);
	return 1;
}

void _milenor_payment_get_current_provider(char *buf, int length)
{
	snprintf(buf, length, "%s", PROVIDER);
}

void _milenor_payment_get_providers(char *buf, int length)
{
	snprintf(buf, length, "[\"%s\"]", PROVIDER);
}

int _milenor_payment_select_provider(const char *provider, SuccessHandler success)
{
	if (!provider || strcmp(provider, PROVIDER))
		return 0;
	success(low_string(provider));
	return 1;
}

int _milenor_payment_is_supported(void) { return 1; }
int _milenor_payment_is_enabled(void) { return 1; }
int _milenor_payment_is_initialized(void) { return g_initialized; }
int _milenor_payment_get_restore_type(void) { return USER_INITIATED_RESTORE; }
float _milenor_payment_purchase_limit(void) { return 500.0f; }

int _milenor_payment_get_products(char *buf, int length, int rewards)
{
	return snprintf(buf, length, "%s", g_catalog ? g_catalog : "[]");
}

int _milenor_payment_get_vouchers(char *buf, int length)
{
	write_vouchers(buf, length);
	return (int)strlen(buf);
}

int _milenor_payment_purchase_product(const char *productId, SuccessHandler progress)
{
	struct item *p;
	if (!g_initialized)
		return 0;
	if (!g_paid) {
		progress(low_purchase(PURCHASE_FAILED, NULL, productId, "unpaid"));
		return 1;
	}
	p = add_item(&g_purchases, "T", productId, SOURCE_PURCHASE, NULL);
	add_item(&g_vouchers, "V", productId, SOURCE_PURCHASE, p->id);
	progress(low_purchase(PURCHASE_SUCCEEDED, p->id, p->productId, "paid"));
	return 1;
}

int _milenor_payment_consume_voucher(const char *voucherId, SuccessHandler success, ErrorHandler error)
{
	struct item **v, *found;
	if (!g_initialized) {
		error(ERROR_NOT_INITIALIZED, low_string("not initialized"));
		return 0;
	}
	for (v = &g_vouchers; *v && (!voucherId || strcmp((*v)->id, voucherId)); v = &(*v)->next)
		;
	if (!*v) {
		error(ERROR_PRODUCT_NOT_FOUND, low_string(voucherId));
		return 0;
	}
	found = *v;
	*v = found->next;
	success(low_string(found->id));
	free(found->productId);
	free(found->sourceId);
	free(found);
	return 1;
}

int _milenor_payment_redeem_code(const char *code, CodeRedeemHandler redeemed)
{
	if (!g_paid)
		redeemed(CODE_NOT_FOUND, low_string(code), 0);
	else
		redeemed(CODE_OK, low_string(code), low_string(add_item(&g_vouchers, "V", code, SOURCE_CODES, code)->id));
	return 1;
}

int _milenor_payment_verify_code(const char *code, SuccessHandler success, ErrorHandler error)
{
	if (g_paid)
		success(low_string(code));
	else
		error(CODE_NOT_FOUND, low_string(code));
	return 1;
}

int _milenor_payment_send_gift(const char *productId, const char *targetAccountId, SuccessHandler success, ErrorHandler error)
{
	if (g_paid)
		success(low_string(productId));
	else
		error(REWARD_OTHER_ERROR, low_string(productId));
	return 1;
}

int _milenor_payment_verify_reward(const char *ruleId, VerifySuccessHandler success, ErrorHandler error)
{
	if (g_paid)
		success(low_string(ruleId), 3600);
	else
		error(REWARD_OTHER_ERROR, low_string(ruleId));
	return 1;
}

/* Stand-in only: declared and called by a test alone, never by the SDK or the example. */
void _milenor_stub_payment_set_paid(int paid)
{
	g_paid = paid;
}
