/*
 * Gives pointer-level access to unmanaged objects in the Eigen namespace through static helpers
 * that read or write fields at fixed byte offsets, plus two external native entry points, iwk and
 * iwm. Most helpers fall into a few kinds: some return a field or the address of a sub-object,
 * some return their argument unchanged or cast, and some fill a small struct and return it so the
 * call can be chained. Four-slot records are filled by one helper and read back by another: hov
 * fills the record that hou walks, and hgp fills the one that hie and hoa take. Element addresses
 * are the data pointer plus a stride times one index plus the other, in row- or column-major
 * order. The layouts put a pointer at offset 0 and the next field at 4, so they assume 4-byte
 * pointers.
 */
using System;
using System.Runtime.CompilerServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Has no managed body and is marked unmanaged, so the runtime binds it to native code. hoa
    /// calls it and passes the inner index before the outer one.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void iwk(Eigen.@internal.bgv* p0, int p1, int p2);
    /// <summary>
    /// Native routine that hou calls once per step of two, over indices below the element count
    /// rounded down to even.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void iwm(Eigen.@internal.bis* p0, int p1);

    /// <summary>
    /// Casts a to the bda layout, lets hbq set it up from xpr, and returns the same a so the call
    /// can be used inline.
    /// </summary>
    internal static Eigen.@internal.bcz* hbe(Eigen.@internal.bcz* a, Eigen.bac* xpr) {
        hbq((Eigen.@internal.bda*)a, xpr); return a;
    }
    /// <summary>
    /// Reads the bac pointer stored 28 bytes into a. hbh reads the same slot.
    /// </summary>
    internal static Eigen.bac* hbf(Eigen.@internal.bcy* a) {
        return *((Eigen.bac**)((nint)a + 28));
    }
    /// <summary>
    /// Uses the same 28-byte slot as hbf, so the result is gse applied to that stored pointer.
    /// </summary>
    internal static int hbh(Eigen.@internal.bcy* a) {
        return gse(*((Eigen.bac**)((nint)a + 28)));
    }
    /// <summary>
    /// Only a cast: no data moves, so a and the result point at the same memory.
    /// </summary>
    internal static Eigen.bah* jas(Eigen.beb* a) {
        return (Eigen.bah*)a;
    }
    /// <summary>
    /// Returns a fixed 1 and never reads a. hbk below returns a fixed 8 in the same way.
    /// </summary>
    internal static int hbj(Eigen.bah* a) {
        return 1;
    }
    internal static int hbk(Eigen.bah* a) {
        return 8;
    }
    /// <summary>
    /// Returns its argument unchanged and does no work, like the other one-line helpers here that
    /// only return a.
    /// </summary>
    internal static Eigen.bed* hbl(Eigen.bed* a) {
        return a;
    }
    /// <summary>
    /// v is never used, so the result is always a itself.
    /// </summary>
    internal static Eigen.@internal.bee* hbm(Eigen.@internal.bee* a, int v) {
        return a;
    }
    internal static Eigen.bef* hbn(Eigen.bef* a) {
        return a;
    }
    /// <summary>
    /// Adds index to the double pointer held at offset 0. Pointer arithmetic scales by the size of
    /// a double, so an index of 3 moves 24 bytes. The index is not checked against any size.
    /// </summary>
    internal static double* hbr(Eigen.@internal.bbm* a, int index) {
        return *((double**)a) + index;
    }
    internal static Eigen.baa* hbs(Eigen.baa* a) {
        return a;
    }
    internal static Eigen.azz* hbt(Eigen.azz* a) {
        return a;
    }
    /// <summary>
    /// Returns the data pointer stored in the first slot of a, without copying anything.
    /// </summary>
    internal static double* jar(Eigen.aot* a) {
        return *((double**)a);
    }
    internal static Eigen.@internal.bdb* hbu(Eigen.@internal.bdb* a) {
        return a;
    }
    /// <summary>
    /// Returns the address of a sub-object 112 bytes into a. hca and hcb do the same at offsets 72
    /// and 4. Nothing is copied, so writes through the result change a.
    /// </summary>
    internal static Eigen.@internal.wd* hbz(Eigen.bac* a) {
        return (Eigen.@internal.wd*)((nint)a + 112);
    }
    internal static Eigen.bab* hca(Eigen.bac* a) {
        return (Eigen.bab*)((nint)a + 72);
    }
    internal static Eigen.ayx* hcb(Eigen.bac* a) {
        return (Eigen.ayx*)((nint)a + 4);
    }
    internal static Eigen.@internal.bdj* hch(Eigen.@internal.bdj* a) {
        return a;
    }
    /// <summary>
    /// Casts a to the bdo layout and lets hcr set it up from xpr. hcm and hcq follow the same path
    /// with block.
    /// </summary>
    internal static Eigen.@internal.bdk* hci(Eigen.@internal.bdk* a, Eigen.azb* xpr) {
        hcr((Eigen.@internal.bdo*)a, xpr); return a;
    }
    /// <summary>
    /// Reinterprets the same address, so no data moves.
    /// </summary>
    internal static Eigen.azb* hck(Eigen.bab* a) {
        return (Eigen.azb*)a;
    }
    internal static Eigen.@internal.bdl* hcl(Eigen.@internal.bdl* a) {
        return a;
    }
    internal static Eigen.@internal.bdm* hcm(Eigen.@internal.bdm* a, Eigen.azb* block) {
        hcr((Eigen.@internal.bdo*)a, block); return a;
    }
    internal static double* hcn(Eigen.azr* a) {
        return *((double**)a);
    }
    /// <summary>
    /// Returns the int 64 bytes into a. hcp beside it returns a fixed 1.
    /// </summary>
    internal static int hco(Eigen.@internal.azn* a) {
        return *((int*)((nint)a + 64));
    }
    internal static int hcp(Eigen.@internal.azn* a) {
        return 1;
    }
    internal static Eigen.@internal.bdn* hcq(Eigen.@internal.bdn* a, Eigen.azb* block) {
        hcr((Eigen.@internal.bdo*)a, block); return a;
    }
    internal static Eigen.@internal.bdp* hcs(Eigen.@internal.bdp* a) {
        return a;
    }
    internal static double* hct(Eigen.azq* a) {
        return *((double**)a);
    }
    /// <summary>
    /// Returns the int 36 bytes into a. hcv returns a fixed 1.
    /// </summary>
    internal static int hcu(Eigen.@internal.azm* a) {
        return *((int*)((nint)a + 36));
    }
    internal static int hcv(Eigen.@internal.azm* a) {
        return 1;
    }
    /// <summary>
    /// Copies the double that value points at into offset 8 of a. rows and cols are ignored, so
    /// only that one value is stored. value must not be null. hcy does the same for azy.
    /// </summary>
    internal static Eigen.beg* hcx(Eigen.beg* a, int rows, int cols, double* value) {
        *((double*)((nint)a + 8)) = *value; return a;
    }
    internal static Eigen.azy* hcy(Eigen.azy* a, int rows, int cols, double* value) {
        *((double*)((nint)a + 8)) = *value; return a;
    }
    /// <summary>
    /// The bodies of this method and of hdm through hdp are empty, so calling them changes no
    /// state.
    /// </summary>
    internal static void hdl(Eigen.aqb* A_0) {
    }
    internal static void hdm(Eigen.aor* A_0) {
    }
    internal static void hdn(Eigen.apx* A_0) {
    }
    internal static void hdo(Eigen.qk* A_0) {
    }
    internal static void hdp(Eigen.aoh* A_0) {
    }
    /// <summary>
    /// Takes dst, src and a functor pointer but has an empty body, so nothing is assigned. The same
    /// holds for hdr and hds.
    /// </summary>
    internal static void hdq(Eigen.qy* dst, Eigen.aoe* src, Eigen.@internal.lt* __unnamed002) {
    }
    internal static void hdr(Eigen.aoe* dst, Eigen.qy* src, Eigen.@internal.lt* __unnamed002) {
    }
    internal static void hds(Eigen.yq* dst, Eigen.amz* src, Eigen.@internal.lt* __unnamed002) {
    }
    /// <summary>
    /// Returns 0 whatever m holds. hnw below returns 0 in the same way.
    /// </summary>
    internal static int hdz(Eigen.bae* m) {
        return 0;
    }
    /// <summary>
    /// Ignores index and returns the first double at a, so every index gives the same value.
    /// </summary>
    internal static double heb(Eigen.@internal.baq* a, int index) {
        return *((double*)a);
    }
    /// <summary>
    /// This and the following one-pointer void methods up to hgg have empty bodies and have no
    /// effect when called.
    /// </summary>
    internal static void hed(Eigen.@internal.bem* a) {
    }
    internal static void heg(Eigen.@internal.bep* a) {
    }
    internal static void heh(Eigen.@internal.beq* a) {
    }
    internal static void hej(Eigen.@internal.bes* a) {
    }
    internal static void hem(Eigen.@internal.bev* a) {
    }
    internal static void hen(Eigen.@internal.bew* a) {
    }
    internal static void heo(Eigen.@internal.bex* a) {
    }
    internal static void hep(Eigen.@internal.bey* a) {
    }
    internal static void heq(Eigen.@internal.bez* a) {
    }
    internal static void her(Eigen.@internal.bfa* a) {
    }
    internal static void het(Eigen.@internal.bfc* a) {
    }
    internal static void hev(Eigen.@internal.bfe* a) {
    }
    internal static void hew(Eigen.@internal.bff* a) {
    }
    internal static void hex(Eigen.@internal.bfg* a) {
    }
    internal static void hey(Eigen.@internal.bfh* a) {
    }
    internal static void hez(Eigen.@internal.bfi* a) {
    }
    internal static void hfa(Eigen.@internal.bfj* a) {
    }
    internal static void hfb(Eigen.@internal.bfk* a) {
    }
    internal static void hfe(Eigen.@internal.bfn* a) {
    }
    internal static void hff(Eigen.@internal.bfo* a) {
    }
    internal static void hfg(Eigen.@internal.bfp* a) {
    }
    internal static void hfj(Eigen.@internal.bfs* a) {
    }
    internal static void hfm(Eigen.@internal.bfv* a) {
    }
    internal static void hfn(Eigen.@internal.bfw* a) {
    }
    internal static void hfo(Eigen.@internal.bfx* a) {
    }
    internal static void hfp(Eigen.@internal.bfy* a) {
    }
    internal static void hft(Eigen.@internal.bgc* a) {
    }
    internal static void hfx(Eigen.@internal.bgg* a) {
    }
    internal static void hfy(Eigen.@internal.bgh* a) {
    }
    internal static void hfz(Eigen.@internal.bgi* a) {
    }
    internal static void hga(Eigen.@internal.bgj* a) {
    }
    internal static void hgb(Eigen.@internal.bgk* a) {
    }
    internal static void hgc(Eigen.@internal.bgl* a) {
    }
    internal static void hgd(Eigen.@internal.bgm* a) {
    }
    internal static void hge(Eigen.@internal.bgn* a) {
    }
    internal static void hgf(Eigen.@internal.bgo* a) {
    }
    internal static void hgg(Eigen.@internal.bgp* a) {
    }
    /// <summary>
    /// Fills a four-slot record: dst at offset 0, src at 4, func at 8 and dstExpr at 12. hgl, hgp,
    /// hgs, hot, hov, hox and hpa use the same slots for other types. The record holds only the
    /// pointers, so the objects they point at must outlive it.
    /// </summary>
    internal static Eigen.@internal.bgr* hgi(Eigen.@internal.bgr* a, Eigen.@internal.aia* dst, Eigen.@internal.beq* src, Eigen.@internal.lt* func, Eigen.qy* dstExpr) {
        *((Eigen.@internal.aia**)a) = dst;
        *((Eigen.@internal.beq**)((nint)a + 4)) = src;
        *((Eigen.@internal.lt**)((nint)a + 8)) = func;
        *((Eigen.qy**)((nint)a + 12)) = dstExpr; return a;
    }
    internal static Eigen.@internal.bgt* hgl(Eigen.@internal.bgt* a, Eigen.@internal.bep* dst, Eigen.@internal.beo* src, Eigen.@internal.ju* func, Eigen.auy* dstExpr) {
        *((Eigen.@internal.bep**)a) = dst;
        *((Eigen.@internal.beo**)((nint)a + 4)) = src;
        *((Eigen.@internal.ju**)((nint)a + 8)) = func;
        *((Eigen.auy**)((nint)a + 12)) = dstExpr; return a;
    }
    /// <summary>
    /// Casts a to the bfe layout and lets hiv set it up from block. hhy does the same.
    /// </summary>
    internal static Eigen.@internal.bep* hgn(Eigen.@internal.bep* a, Eigen.auy* block) {
        hiv((Eigen.@internal.bfe*)a, block); return a;
    }
    /// <summary>
    /// Fills the record that hoa later passes to iwk. hie reads the dstExpr stored at offset 12
    /// back out of it.
    /// </summary>
    internal static Eigen.@internal.bgv* hgp(Eigen.@internal.bgv* a, Eigen.@internal.aid* dst, Eigen.@internal.ben* src, Eigen.@internal.ju* func, Eigen.mq* dstExpr) {
        *((Eigen.@internal.aid**)a) = dst;
        *((Eigen.@internal.ben**)((nint)a + 4)) = src;
        *((Eigen.@internal.ju**)((nint)a + 8)) = func;
        *((Eigen.mq**)((nint)a + 12)) = dstExpr; return a;
    }
    /// <summary>
    /// Casts a to the bfb layout and hands block to hja. hif takes the same route.
    /// </summary>
    internal static Eigen.@internal.ben* hgq(Eigen.@internal.ben* a, Eigen.asy* block) {
        hja((Eigen.@internal.bfb*)a, block); return a;
    }
    /// <summary>
    /// Fills a record whose dstExpr slot at offset 12 is later read by hii, which reads it as an
    /// avu pointer.
    /// </summary>
    internal static Eigen.@internal.bgx* hgs(Eigen.@internal.bgx* a, Eigen.@internal.bem* dst, Eigen.@internal.bel* src, Eigen.@internal.ju* func, Eigen.aua* dstExpr) {
        *((Eigen.@internal.bem**)a) = dst;
        *((Eigen.@internal.bel**)((nint)a + 4)) = src;
        *((Eigen.@internal.ju**)((nint)a + 8)) = func;
        *((Eigen.aua**)((nint)a + 12)) = dstExpr; return a;
    }
    /// <summary>
    /// Sets a up through hik, using the ber layout.
    /// </summary>
    internal static Eigen.@internal.bel* hgt(Eigen.@internal.bel* a, Eigen.awc* xpr) {
        hik((Eigen.@internal.ber*)a, xpr); return a;
    }
    /// <summary>
    /// Sets a up through hje, using the bfa layout. hij does the same.
    /// </summary>
    internal static Eigen.@internal.bem* hgu(Eigen.@internal.bem* a, Eigen.aua* block) {
        hje((Eigen.@internal.bfa*)a, block); return a;
    }
    /// <summary>
    /// Returns the constant 1.0 and never reads its argument. hgx, hpd and hpf do the same.
    /// </summary>
    internal static double hgv(Eigen.oy* A_0) {
        return 1.000000;
    }
    internal static Eigen.oy* hgw(Eigen.oy* x) {
        return x;
    }
    internal static double hgx(Eigen.rg* x) {
        return 1.000000;
    }
    /// <summary>
    /// Copies only the first 4 bytes, a single int, from x into a. Everything after that in a is
    /// left untouched.
    /// </summary>
    internal static Eigen.rg* hgy(Eigen.rg* a, Eigen.rg* x) {
        *((int*)a) = *((int*)x); return a;
    }
    /// <summary>
    /// Same arithmetic as hbr: the data pointer at offset 0 advanced by index doubles.
    /// </summary>
    internal static double* hhg(Eigen.@internal.bbm* a, int index) {
        return *((double**)a) + index;
    }
    internal static Eigen.aua* hhh(Eigen.axz* a) {
        return (Eigen.aua*)a;
    }
    internal static Eigen.auy* hhi(Eigen.ayd* a) {
        return (Eigen.auy*)a;
    }
    /// <summary>
    /// Empty body, so the requested rows and cols are never applied to a.
    /// </summary>
    internal static void hhj(Eigen.apk* a, int rows, int cols) {
    }
    /// <summary>
    /// Follows the oy pointer at offset 0 of a, then indexes that object's data in column-major
    /// order, using the int at its offset 8 as the column stride. With a stride of 4, row 1 and
    /// column 2 give element 4*2+1 = 9.
    /// </summary>
    internal static double* hhl(Eigen.aek* a, int rowId, int colId) {
        Eigen.oy* _1 = *((Eigen.oy**)a);
        return *((double**)_1) + ((*((int*)((nint)_1 + 8))) * colId + rowId);
    }
    /// <summary>
    /// Passes the pointer in the first slot of a to dya and returns what dya gives.
    /// </summary>
    internal static int hhm(Eigen.aek* a) {
        return dya(*((Eigen.vx**)a));
    }
    /// <summary>
    /// Builds in b a block over a that starts at row 0, column 0. Its row count is the int at
    /// offset 4 of a and it has n columns. The work is done by hke, and b is returned.
    /// </summary>
    internal static Eigen.bhf* hho(Eigen.vx* a, Eigen.bhf* b, int n) {
        hke((Eigen.@internal.bho*)b, (Eigen.oy*)a, 0, 0, *((int*)((nint)a + 4)), n); return b;
    }
    /// <summary>
    /// Row-major addressing: the int at offset 8 is the row stride. With a stride of 5, row 2 and
    /// column 3 give element 5*2+3 = 13.
    /// </summary>
    internal static double* hhp(Eigen.pe* a, int rowId, int colId) {
        return *((double**)a) + ((*((int*)((nint)a + 8))) * rowId + colId);
    }
    /// <summary>
    /// Stores only the matrix pointer in the first slot. The matrix is not copied, so it must stay
    /// alive while a is used.
    /// </summary>
    internal static Eigen.bhg* hhq(Eigen.bhg* a, Eigen.dn* matrix) {
        *((Eigen.dn**)a) = matrix; return a;
    }
    internal static Eigen.bhh* hhr(Eigen.bhh* a) {
        return a;
    }
    internal static Eigen.@internal.bev* hhy(Eigen.@internal.bev* a, Eigen.auy* block) {
        hiv((Eigen.@internal.bfe*)a, block); return a;
    }
    /// <summary>
    /// Reads the dstExpr slot that hgp filled at offset 12 and returns fae of that pointer.
    /// </summary>
    internal static int hie(Eigen.@internal.bgv* a) {
        return fae(*((Eigen.mq**)((nint)a + 12)));
    }
    internal static Eigen.@internal.bet* hif(Eigen.@internal.bet* a, Eigen.asy* block) {
        hja((Eigen.@internal.bfb*)a, block); return a;
    }
    /// <summary>
    /// Reads offset 12 of the record filled by hgs as an avu pointer. hjn then returns the int 4
    /// bytes into it.
    /// </summary>
    internal static int hii(Eigen.@internal.bgx* a) {
        return hjn(*((Eigen.avu**)((nint)a + 12)));
    }
    internal static Eigen.@internal.bes* hij(Eigen.@internal.bes* a, Eigen.aua* block) {
        hje((Eigen.@internal.bfa*)a, block); return a;
    }
    internal static Eigen.bhj* hil(Eigen.bhj* a) {
        return a;
    }
    /// <summary>
    /// Hands the start position and block size straight to hkf over the bhp layout. hjj does the
    /// same.
    /// </summary>
    internal static Eigen.bhe* him(Eigen.bhe* a, Eigen.rg* xpr, int startRow, int startCol, int blockRows, int blockCols) {
        hkf((Eigen.@internal.bhp*)a, xpr, startRow, startCol, blockRows, blockCols); return a;
    }
    internal static Eigen.rg* hio(Eigen.bhk* a) {
        return (Eigen.rg*)a;
    }
    internal static Eigen.bhf* hip(Eigen.bhf* a, Eigen.oy* xpr, int startRow, int startCol, int blockRows, int blockCols) {
        hke((Eigen.@internal.bho*)a, xpr, startRow, startCol, blockRows, blockCols); return a;
    }
    /// <summary>
    /// Returns the oy pointer stored at offset 0 of a.
    /// </summary>
    internal static Eigen.oy* hiq(Eigen.rg* a) {
        return *((Eigen.oy**)a);
    }
    internal static Eigen.@internal.bff* hir(Eigen.@internal.bff* a) {
        return a;
    }
    internal static Eigen.@internal.bfc* his(Eigen.@internal.bfc* a) {
        return a;
    }
    internal static Eigen.@internal.bex* hit(Eigen.@internal.bex* a) {
        return a;
    }
    /// <summary>
    /// Sets a up through hlo, using the bfu layout. hjx and hkw take the same path.
    /// </summary>
    internal static Eigen.@internal.bfd* hiw(Eigen.@internal.bfd* a, Eigen.auw* xpr) {
        hlo((Eigen.@internal.bfu*)a, xpr); return a;
    }
    /// <summary>
    /// Returns outer and ignores inner. hjb matches this one, while hiy and hjc return inner
    /// instead.
    /// </summary>
    internal static int hix(int outer, int inner) {
        return outer;
    }
    internal static int hiy(int outer, int inner) {
        return inner;
    }
    internal static int hjb(int outer, int inner) {
        return outer;
    }
    internal static int hjc(int outer, int inner) {
        return inner;
    }
    internal static Eigen.bhl* hjh(Eigen.bhl* a) {
        return a;
    }
    /// <summary>
    /// Same delegation to hke as hip, for the bhm type.
    /// </summary>
    internal static Eigen.bhm* hji(Eigen.bhm* a, Eigen.oy* xpr, int startRow, int startCol, int blockRows, int blockCols) {
        hke((Eigen.@internal.bho*)a, xpr, startRow, startCol, blockRows, blockCols); return a;
    }
    internal static Eigen.bhn* hjj(Eigen.bhn* a, Eigen.rg* xpr, int startRow, int startCol, int blockRows, int blockCols) {
        hkf((Eigen.@internal.bhp*)a, xpr, startRow, startCol, blockRows, blockCols); return a;
    }
    /// <summary>
    /// Returns addresses inside awc at offsets 84, 32 and 8 through hjk, hjl and hjm. No data is
    /// copied.
    /// </summary>
    internal static Eigen.@internal.wd* hjk(Eigen.awc* a) {
        return (Eigen.@internal.wd*)((nint)a + 84);
    }
    internal static Eigen.atz* hjl(Eigen.awc* a) {
        return (Eigen.atz*)((nint)a + 32);
    }
    internal static Eigen.axx* hjm(Eigen.awc* a) {
        return (Eigen.axx*)((nint)a + 8);
    }
    /// <summary>
    /// Returns the int at offset 4 of a. hjo returns the one at offset 8.
    /// </summary>
    internal static int hjn(Eigen.avu* a) {
        return *((int*)((nint)a + 4));
    }
    internal static int hjo(Eigen.avu* a) {
        return *((int*)((nint)a + 8));
    }
    /// <summary>
    /// Returns addresses of sub-objects at offsets 152, 32 and 8 of avz through hjp, hjq and hjr.
    /// </summary>
    internal static Eigen.@internal.wd* hjp(Eigen.avz* a) {
        return (Eigen.@internal.wd*)((nint)a + 152);
    }
    internal static Eigen.auw* hjq(Eigen.avz* a) {
        return (Eigen.auw*)((nint)a + 32);
    }
    internal static Eigen.wc* hjr(Eigen.avz* a) {
        return (Eigen.wc*)((nint)a + 8);
    }
    /// <summary>
    /// Returns the int at offset 4 of a. hks reads the same slot, and hkr returns a fixed 1.
    /// </summary>
    internal static int hjs(Eigen.ayd* a) {
        return *((int*)((nint)a + 4));
    }
    internal static double* hjt(Eigen.avp* a) {
        return *((double**)a);
    }
    internal static Eigen.@internal.bfn* hju(Eigen.@internal.bfn* a) {
        return a;
    }
    internal static Eigen.@internal.bfk* hjv(Eigen.@internal.bfk* a) {
        return a;
    }
    internal static Eigen.@internal.bfj* hjw(Eigen.@internal.bfj* a) {
        return a;
    }
    internal static Eigen.@internal.bfm* hjx(Eigen.@internal.bfm* a, Eigen.auw* block) {
        hlo((Eigen.@internal.bfu*)a, block); return a;
    }
    /// <summary>
    /// Column-major addressing with the int at offset 8 as the column stride, so stride 4, row 1,
    /// column 2 gives element 9. hkz returns that same stride.
    /// </summary>
    internal static double* hka(Eigen.@internal.bfa* a, int row, int col) {
        return *((double**)a) + ((*((int*)((nint)a + 8))) * col + row);
    }
    /// <summary>
    /// Sets a up as a block view of xpr. The start address is the source data pointer plus
    /// (dya(source) * startRow + startCol) * 8 bytes, which uses dya's result as the count of
    /// elements per row. For 6, row 2, column 1 this is (12+1)*8 = 104 bytes, element 13. It then
    /// stores the block size at offsets 4 and 8, the source at 12, the start position at 16 and 20,
    /// and the source's dya value at 24. No range check is made.
    /// </summary>
    internal static Eigen.@internal.bho* hke(Eigen.@internal.bho* a, Eigen.oy* xpr, int startRow, int startCol, int blockRows, int blockCols) {
        double* _1 = *((double**)xpr);
        *((double**)a) = (double*)(((dya((Eigen.vx*)xpr)) * startRow + startCol) * 8 + (nint)_1);
        *((int*)((nint)a + 4)) = blockRows;
        *((int*)((nint)a + 8)) = blockCols;
        *((Eigen.oy**)((nint)a + 12)) = xpr;
        *((int*)((nint)a + 16)) = startRow;
        *((int*)((nint)a + 20)) = startCol;
        // Reads the source back from the slot just written, so the stride stored at offset 24
        // comes from the same object used for the start address. hle repeats this step on its own.
        Eigen.oy* _2 = *((Eigen.oy**)((nint)a + 12));
        *((int*)((nint)a + 24)) = dya((Eigen.vx*)_2); return a;
    }
    /// <summary>
    /// Multiplies the ints at offsets 8 and 4, so 3 and 4 give 12. hkh and hki return each factor
    /// alone. The product is unchecked, so very large sizes wrap.
    /// </summary>
    internal static int hkg(Eigen.axz* a) {
        return *((int*)((nint)a + 8)) * *((int*)((nint)a + 4));
    }
    internal static int hkh(Eigen.axz* a) {
        return *((int*)((nint)a + 8));
    }
    internal static int hki(Eigen.axz* a) {
        return *((int*)((nint)a + 4));
    }
    internal static double* hkj(Eigen.avh* a) {
        return *((double**)a);
    }
    /// <summary>
    /// Returns the int at offset 24. hkl returns a fixed 1.
    /// </summary>
    internal static int hkk(Eigen.@internal.ava* a) {
        return *((int*)((nint)a + 24));
    }
    internal static int hkl(Eigen.@internal.ava* a) {
        return 1;
    }
    /// <summary>
    /// Reads ints from avb at offsets 68, 64, 76 and 72 through hkm, hkn, hkp and hkq. hko only
    /// recasts the pointer.
    /// </summary>
    internal static int hkm(Eigen.@internal.avb* a) {
        return *((int*)((nint)a + 68));
    }
    internal static int hkn(Eigen.@internal.avb* a) {
        return *((int*)((nint)a + 64));
    }
    internal static Eigen.auc* hko(Eigen.@internal.avb* a) {
        return (Eigen.auc*)a;
    }
    internal static int hkp(Eigen.@internal.avb* a) {
        return *((int*)((nint)a + 76));
    }
    internal static int hkq(Eigen.@internal.avb* a) {
        return *((int*)((nint)a + 72));
    }
    internal static int hkr(Eigen.ayd* a) {
        return 1;
    }
    internal static int hks(Eigen.ayd* a) {
        return *((int*)((nint)a + 4));
    }
    internal static double* jat(Eigen.avp* a) {
        return *((double**)a);
    }
    /// <summary>
    /// Returns the int at offset 72. hku passes the sub-object at offset 12 to fos.
    /// </summary>
    internal static int hkt(Eigen.@internal.avk* a) {
        return *((int*)((nint)a + 72));
    }
    internal static int hku(Eigen.@internal.avk* a) {
        return fos((Eigen.@internal.zt*)((nint)a + 12));
    }
    internal static Eigen.@internal.bfo* hkv(Eigen.@internal.bfo* a) {
        return a;
    }
    internal static Eigen.@internal.bfr* hkw(Eigen.@internal.bfr* a, Eigen.auw* block) {
        hlo((Eigen.@internal.bfu*)a, block); return a;
    }
    internal static int hkz(Eigen.@internal.bfa* a) {
        return *((int*)((nint)a + 8));
    }
    internal static int hla(Eigen.@internal.bfa* a) {
        return 1;
    }
    /// <summary>
    /// Fills a three-field view with the data pointer at offset 0, rows at 4 and cols at 8. The
    /// data is not copied, so it must stay valid while the view is used. hlf does the same for bhr.
    /// </summary>
    internal static Eigen.bhq* hld(Eigen.bhq* a, double* dataPtr, int rows, int cols) {
        *((double**)a) = dataPtr; *((int*)((nint)a + 4)) = rows; *((int*)((nint)a + 8)) = cols; return a;
    }
    /// <summary>
    /// Refreshes the stride slot at offset 24 from the source stored at 12, just as the last step
    /// of hke does. hlg does this for the bhp layout.
    /// </summary>
    internal static void hle(Eigen.@internal.bho* a) {
        Eigen.oy* _1 = *((Eigen.oy**)((nint)a + 12));
        *((int*)((nint)a + 24)) = dya((Eigen.vx*)_1);
    }
    internal static Eigen.bhr* hlf(Eigen.bhr* a, double* dataPtr, int rows, int cols) {
        *((double**)a) = dataPtr; *((int*)((nint)a + 4)) = rows; *((int*)((nint)a + 8)) = cols; return a;
    }
    internal static void hlg(Eigen.@internal.bhp* a) {
        Eigen.oy* _1 = *((Eigen.oy**)((nint)a + 12));
        *((int*)((nint)a + 24)) = dya((Eigen.vx*)_1);
    }
    /// <summary>
    /// Returns the address 16 bytes into axx.
    /// </summary>
    internal static Eigen.@internal.kh* hlh(Eigen.axx* a) {
        return (Eigen.@internal.kh*)((nint)a + 16);
    }
    internal static Eigen.aua* jak(Eigen.axz* a) {
        return (Eigen.aua*)a;
    }
    /// <summary>
    /// Returns the int at offset 8 of avm. hlj returns the one at offset 4.
    /// </summary>
    internal static int hli(Eigen.avm* a) {
        return *((int*)((nint)a + 8));
    }
    internal static int hlj(Eigen.avm* a) {
        return *((int*)((nint)a + 4));
    }
    internal static Eigen.auy* jal(Eigen.ayd* a) {
        return (Eigen.auy*)a;
    }
    /// <summary>
    /// Returns a fixed 1. hll returns the int at offset 4.
    /// </summary>
    internal static int hlk(Eigen.avt* a) {
        return 1;
    }
    internal static int hll(Eigen.avt* a) {
        return *((int*)((nint)a + 4));
    }
    internal static int hln(Eigen.aek* a) {
        return 1;
    }
    internal static int hlq(Eigen.@internal.bfs* a) {
        return 1;
    }
    /// <summary>
    /// Returns the int at offset 8. hlq returns a fixed 1.
    /// </summary>
    internal static int hlr(Eigen.@internal.bfs* a) {
        return *((int*)((nint)a + 8));
    }
    internal static Eigen.bhs* hlt(Eigen.bhs* a) {
        return a;
    }
    internal static Eigen.bht* hlu(Eigen.bht* a) {
        return a;
    }
    /// <summary>
    /// Column-major addressing like hka: the data pointer plus stride*col + row, with the stride
    /// read from offset 8.
    /// </summary>
    internal static double* hlv(Eigen.@internal.ajk* a, int row, int col) {
        return *((double**)a) + ((*((int*)((nint)a + 8))) * col + row);
    }
    internal static Eigen.@internal.bfy* hlw(Eigen.@internal.bfy* a) {
        return a;
    }
    internal static Eigen.@internal.bfw* hlx(Eigen.@internal.bfw* a) {
        return a;
    }
    internal static Eigen.@internal.bfv* hly(Eigen.@internal.bfv* a) {
        return a;
    }
    internal static Eigen.bhu* hma(Eigen.bhu* a) {
        return a;
    }
    internal static Eigen.bhv* hmb(Eigen.bhv* a) {
        return a;
    }
    /// <summary>
    /// Casts a to the ajk layout and lets ezj set it up from xpr.
    /// </summary>
    internal static Eigen.@internal.bfx* hmc(Eigen.@internal.bfx* a, Eigen.mq* xpr) {
        ezj((Eigen.@internal.ajk*)a, xpr); return a;
    }
    internal static double* hmd(Eigen.avg* a) {
        return *((double**)a);
    }
    /// <summary>
    /// Returns the int at offset 48. hmf returns a fixed 1.
    /// </summary>
    internal static int hme(Eigen.@internal.auz* a) {
        return *((int*)((nint)a + 48));
    }
    internal static int hmf(Eigen.@internal.auz* a) {
        return 1;
    }
    /// <summary>
    /// Always returns 0. hmh reads the int at offset 104, and hmi only casts.
    /// </summary>
    internal static int hmg(Eigen.@internal.avj* a) {
        return 0;
    }
    internal static int hmh(Eigen.@internal.avj* a) {
        return *((int*)((nint)a + 104));
    }
    internal static Eigen.asm* hmi(Eigen.@internal.avj* a) {
        return (Eigen.asm*)a;
    }
    /// <summary>
    /// Returns addresses inside auc at offsets 60, 32 and 8 through hmj, hmk and hml.
    /// </summary>
    internal static Eigen.@internal.wd* hmj(Eigen.auc* a) {
        return (Eigen.@internal.wd*)((nint)a + 60);
    }
    internal static Eigen.mq* hmk(Eigen.auc* a) {
        return (Eigen.mq*)((nint)a + 32);
    }
    internal static Eigen.mj* hml(Eigen.auc* a) {
        return (Eigen.mj*)((nint)a + 8);
    }
    internal static Eigen.@internal.bgc* hmo(Eigen.@internal.bgc* a) {
        return a;
    }
    internal static Eigen.@internal.bgg* hms(Eigen.@internal.bgg* a) {
        return a;
    }
    internal static Eigen.@internal.wd* hmu(Eigen.abf* a) {
        return (Eigen.@internal.wd*)((nint)a + 100);
    }
    internal static Eigen.@internal.bgk* hmx(Eigen.@internal.bgk* a) {
        return a;
    }
    /// <summary>
    /// hmy, hmz and hna all route to hnb through the bgo layout and return a.
    /// </summary>
    internal static Eigen.@internal.bgl* hmy(Eigen.@internal.bgl* a, Eigen.yo* xpr) {
        hnb((Eigen.@internal.bgo*)a, xpr); return a;
    }
    internal static Eigen.@internal.bgm* hmz(Eigen.@internal.bgm* a, Eigen.yo* block) {
        hnb((Eigen.@internal.bgo*)a, block); return a;
    }
    internal static Eigen.@internal.bgn* hna(Eigen.@internal.bgn* a, Eigen.yo* block) {
        hnb((Eigen.@internal.bgo*)a, block); return a;
    }
    internal static Eigen.@internal.bgp* hnc(Eigen.@internal.bgp* a) {
        return a;
    }
    /// <summary>
    /// Returns the int at offset 72. hne passes the sub-object at offset 12 to dxr.
    /// </summary>
    internal static int hnd(Eigen.@internal.zs* a) {
        return *((int*)((nint)a + 72));
    }
    internal static int hne(Eigen.@internal.zs* a) {
        return dxr((Eigen.@internal.zl*)((nint)a + 12));
    }
    /// <summary>
    /// Stores cols at offset 4 and copies the double at the start of func to offset 8. rows is not
    /// stored. hni and hnj store only the double.
    /// </summary>
    internal static Eigen.amz* hnh(Eigen.amz* a, int rows, int cols, Eigen.@internal.kh* func) {
        *((int*)((nint)a + 4)) = cols;
        *((double*)((nint)a + 8)) = *((double*)func);
        return a;
    }
    internal static Eigen.beg* hni(Eigen.beg* a, int rows, int cols, Eigen.@internal.kh* func) {
        *((double*)((nint)a + 8)) = *((double*)func);
        return a;
    }
    internal static Eigen.azy* hnj(Eigen.azy* a, int rows, int cols, Eigen.@internal.kh* func) {
        *((double*)((nint)a + 8)) = *((double*)func);
        return a;
    }
    /// <summary>
    /// Empty body, so dst is left as it was. hnu, hnv and hnx behave the same way.
    /// </summary>
    internal static void hnt(Eigen.aua* dst, Eigen.awc* src, Eigen.@internal.ju* __unnamed002) {
    }
    internal static void hnu(Eigen.mq* dst, Eigen.asy* src, Eigen.@internal.ju* __unnamed002) {
    }
    internal static void hnv(Eigen.auy* dst, Eigen.avz* src, Eigen.@internal.ju* __unnamed002) {
    }
    internal static int hnw(Eigen.bae* m) {
        return 0;
    }
    internal static void hnx(Eigen.qy* dst, Eigen.apv* src, Eigen.@internal.lt* __unnamed002) {
    }
    /// <summary>
    /// Forwards to iwk with the two indices swapped in position: iwk receives inner first and outer
    /// second.
    /// </summary>
    internal static void hoa(Eigen.@internal.bgv* a, int outer, int inner) {
        iwk(a, inner, outer); return;
    }
    /// <summary>
    /// Ignores row and col and returns the first double at a, like heb.
    /// </summary>
    internal static double hof(Eigen.@internal.bfh* a, int row, int col) {
        return *((double*)a);
    }
    internal static void hog(Eigen.bhq* a, void* A_0) {
    }
    internal static void hoh(Eigen.bhr* a, void* A_0) {
    }
    internal static void hoi(Eigen.@internal.bif* a) {
    }
    internal static void hoj(Eigen.@internal.big* a) {
    }
    internal static void hok(Eigen.@internal.bih* a) {
    }
    internal static void hol(Eigen.@internal.bii* a) {
    }
    internal static void hom(Eigen.@internal.bij* a) {
    }
    internal static void hon(Eigen.@internal.bik* a) {
    }
    internal static void hoo(Eigen.@internal.bil* a) {
    }
    internal static void hop(Eigen.@internal.bim* a) {
    }
    internal static void hoq(Eigen.@internal.bin* a) {
    }
    internal static void hor(Eigen.@internal.bio* a) {
    }
    /// <summary>
    /// Fills the four-slot record with the same layout as hgi.
    /// </summary>
    internal static Eigen.@internal.biq* hot(Eigen.@internal.biq* a, Eigen.@internal.bbg* dst, Eigen.@internal.abx* src, Eigen.@internal.lt* func, Eigen.aoe* dstExpr) {
        *((Eigen.@internal.bbg**)a) = dst;
        *((Eigen.@internal.abx**)((nint)a + 4)) = src;
        *((Eigen.@internal.lt**)((nint)a + 8)) = func;
        *((Eigen.aoe**)((nint)a + 12)) = dstExpr; return a;
    }

    /// <summary>
    /// Works through every element of the destination in steps of two, then hands the remainder
    /// range to hue. It reads the gh pointer from slot 12 of kernel, which is the slot where hov
    /// stores dstExpr.
    /// </summary>
    internal static void hou(Eigen.@internal.bis* kernel) {
        Eigen.gh* _1 = *((Eigen.gh**)((nint)kernel + 12));
        // The element count is the product of the ints at offsets 8 and 4, so 3 and 5 give 15. The
        // product is unchecked and wraps on overflow.
        int _2 = (*((int*)((nint)_1 + 8)) * *((int*)((nint)_1 + 4)));
        // Rounds the count down to even: 15/2 is 7, and shifting left gives 14. A count of 0 gives
        // 0, and a negative count gives a bound at or below 0, so the loop is skipped.
        int _3 = (_2 / 2 << 1);
        int _4 = 0;
        // The guard stops the do-while from running once when the even bound is 0 or less.
        if (_4 < _3)
        {
            do
            {
                // For a count of 15 this runs with indices 0, 2, up to 12.
                iwm(kernel, _4);
                _4 += 2;
            } while (_4 < _3);
        }
        // hue receives the even bound and the full count, 14 and 15 in the example. When the count
        // is even, the two are equal.
        hue(kernel, _3, _2); return;
    }
    /// <summary>
    /// Fills the record that hou walks. hou reads the dstExpr slot at offset 12 back as a gh
    /// pointer.
    /// </summary>
    internal static Eigen.@internal.bis* hov(Eigen.@internal.bis* a, Eigen.@internal.pq* dst, Eigen.@internal.abv* src, Eigen.@internal.lt* func, Eigen.df* dstExpr) {
        *((Eigen.@internal.pq**)a) = dst;
        *((Eigen.@internal.abv**)((nint)a + 4)) = src;
        *((Eigen.@internal.lt**)((nint)a + 8)) = func;
        *((Eigen.df**)((nint)a + 12)) = dstExpr; return a;
    }
    /// <summary>
    /// Same four-slot layout as hgi. hpa below repeats it for the bif source type.
    /// </summary>
    internal static Eigen.@internal.biu* hox(Eigen.@internal.biu* a, Eigen.@internal.aia* dst, Eigen.@internal.big* src, Eigen.@internal.lt* func, Eigen.qy* dstExpr) {
        *((Eigen.@internal.aia**)a) = dst;
        *((Eigen.@internal.big**)((nint)a + 4)) = src;
        *((Eigen.@internal.lt**)((nint)a + 8)) = func;
        *((Eigen.qy**)((nint)a + 12)) = dstExpr; return a;
    }
    internal static Eigen.@internal.biw* hpa(Eigen.@internal.biw* a, Eigen.@internal.aia* dst, Eigen.@internal.bif* src, Eigen.@internal.lt* func, Eigen.qy* dstExpr) {
        *((Eigen.@internal.aia**)a) = dst;
        *((Eigen.@internal.bif**)((nint)a + 4)) = src;
        *((Eigen.@internal.lt**)((nint)a + 8)) = func;
        *((Eigen.qy**)((nint)a + 12)) = dstExpr; return a;
    }
    /// <summary>
    /// Returns 0 whatever A_0 holds.
    /// </summary>
    internal static int hpc(Eigen.bac* A_0) {
        return 0;
    }
    internal static double hpd(Eigen.bhw* x) {
        return 1.000000;
    }
    internal static double hpf(Eigen.bhx* x) {
        return 1.000000;
    }
    /// <summary>
    /// Same arithmetic as hbr: the data pointer advanced by index doubles.
    /// </summary>
    internal static double* hpk(Eigen.@internal.bfe* a, int index) {
        return *((double**)a) + index;
    }

    /// <summary>
    /// Builds in b a block of a with n rows and 1 column starting at (0, 0), through hsm, and
    /// returns b.
    /// </summary>
    internal static Eigen.bjc* hpl(Eigen.bjb* a, Eigen.bjc* b, int n) {
        hsm((Eigen.@internal.bkc*)b, (Eigen.bhw*)a, 0, 0, n, 1); return b;
    }
    /// <summary>
    /// Returns the data pointer at offset 0. hpn passes the whole object to fos.
    /// </summary>
    internal static double* hpm(Eigen.bjd* a) {
        return *((double**)a);
    }
    internal static int hpn(Eigen.bjd* a) {
        return fos((Eigen.@internal.zt*)a);
    }
}
