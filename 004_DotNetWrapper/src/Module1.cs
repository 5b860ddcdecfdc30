internal partial class Module1
{
    /// <summary>
    /// Reads the 32-bit int 8 bytes into the object; the companion fcy reads nothing and returns
    /// the constant 1, so only this count varies between objects.
    /// </summary>
    internal static unsafe int fcx(Eigen.@internal.akc* a)
    {
        return *(int*)((byte*)a + 8);
    }

    internal static unsafe int fcy(Eigen.@internal.akc* a)
    {
        return 1;
    }

    /// <summary>
    /// Fills a in place: the data address is stored as a 32-bit int at offset 0 and rows at offset
    /// 4, and the same pointer a is returned so the call can be chained.
    /// </summary>
    internal static unsafe Eigen.all* fda(Eigen.all* a, double* dataPtr, int rows, int cols)
    {
        *(int*)a = (int)dataPtr;
        *(int*)((byte*)a + 4) = rows;
        return a;
    }

    internal static unsafe Eigen.@internal.ake* fdc(Eigen.@internal.ake* a)
    {
        return a;
    }

    internal static unsafe Eigen.@internal.akd* fdd(Eigen.@internal.akd* a)
    {
        return a;
    }

    internal static unsafe Eigen.alm* fde(Eigen.alm* a)
    {
        return a;
    }

    /// <summary>
    /// Treats the first 4 bytes of the object as an address and returns it as a pointer to doubles;
    /// fdi, fix, izw, foe and izy read the same offset-0 slot from their own types.
    /// </summary>
    internal static unsafe double* fdf(Eigen.ny* a)
    {
        return (double*)(*(int*)a);
    }

    /// <summary>
    /// Reads the int at offset 24; its pair fdh returns 1 without reading anything, and fno and fog
    /// read the same offset from apa objects.
    /// </summary>
    internal static unsafe int fdg(Eigen.@internal.nu* a)
    {
        return *(int*)((byte*)a + 24);
    }

    internal static unsafe int fdh(Eigen.@internal.nu* a)
    {
        return 1;
    }

    internal static unsafe double* fdi(Eigen.lc* a)
    {
        return (double*)(*(int*)a);
    }

    /// <summary>
    /// Offset 24 again, paired with fdk's constant 1.
    /// </summary>
    internal static unsafe int fdj(Eigen.@internal.kz* a)
    {
        return *(int*)((byte*)a + 24);
    }

    internal static unsafe int fdk(Eigen.@internal.kz* a)
    {
        return 1;
    }

    internal static unsafe Eigen.aln* fdl(Eigen.aln* a)
    {
        return a;
    }

    internal static unsafe void fea(double* to, __m128d* from)
    {
        iuh(to, from);
    }

    /// <summary>
    /// Reinterprets lhs as an mq pointer without moving it, so fjm sees the same address; dst, rhs
    /// and alpha pass through untouched.
    /// </summary>
    internal static unsafe void feb(Eigen.mq* dst, Eigen.py* lhs, Eigen.df* rhs, double* alpha)
    {
        fjm(dst, (Eigen.mq*)lhs, rhs, alpha);
    }

    /// <summary>
    /// Makes dst's shape match src: the ints at offsets 4 and 8 of src are compared with the same
    /// offsets of dst, and when both already match nothing is called. fep, feq and fqh repeat this
    /// logic with other source offsets.
    /// </summary>
    internal static unsafe void fei(Eigen.df* dst, Eigen.df* src, Eigen.@internal.lt* __unnamed002)
    {
        // First dimension of src (offset 4); together with num2 below it forms the element count
        // num2 * num passed to cow.
        int num = *(int*)((byte*)src + 4);
        int num2 = *(int*)((byte*)src + 8);
        bool flag;
        // Either mismatch triggers the resize path; e.g. dst 3x4 against src 3x5 differs only in
        // the second field and still goes in.
        if (*(int*)((byte*)dst + 4) != num || *(int*)((byte*)dst + 8) != num2)
        {
            // A zero in either dimension skips the division below, which would divide by zero when
            // num2 is 0; the product is then 0 and cannot overflow.
            if (num != 0 && num2 != 0)
            {
                // For positive values, num > int.MaxValue / num2 is true exactly when num * num2
                // would exceed int.MaxValue; e.g. num2 = 65536 gives 32767, so num = 40000 sets
                // the flag while num = 30000 does not.
                flag = num > 2147483647 / num2;
            }
            else
            {
                flag = false;
            }
            if (flag)
            {
                // Reached only when the element count would overflow, before any call to cow.
                cch();
            }
            // Passes the element count first and then the two dimensions; e.g. src 3x4 gives
            // cow(dst, 12, 3, 4).
            cow((Eigen.eb*)dst, num2 * num, num, num2);
        }
    }

    internal static unsafe void fel(Eigen.qm* dst, Eigen.uf* src, Eigen.@internal.ju* __unnamed002)
    {
    }

    internal static unsafe void fem(Eigen.qu* dst, Eigen.qm* src, Eigen.@internal.abc* __unnamed002)
    {
    }

    internal static unsafe void fen(Eigen.qn* dst, Eigen.tx* src, Eigen.@internal.ju* __unnamed002)
    {
    }

    internal static unsafe void feo(Eigen.qy* dst, Eigen.qn* src, Eigen.@internal.abc* __unnamed002)
    {
    }

    /// <summary>
    /// Same shape check as fei, but src's dimensions sit at offsets 36 and 40, the fields fgx and
    /// fgw return.
    /// </summary>
    internal static unsafe void fep(Eigen.df* dst, Eigen.lq* src, Eigen.@internal.lt* __unnamed002)
    {
        int num = *(int*)((byte*)src + 36);
        int num2 = *(int*)((byte*)src + 40);
        bool flag;
        if (*(int*)((byte*)dst + 4) != num || *(int*)((byte*)dst + 8) != num2)
        {
            if (num != 0 && num2 != 0)
            {
                flag = num > 2147483647 / num2;
            }
            else
            {
                flag = false;
            }
            if (flag)
            {
                cch();
            }
            cow((Eigen.eb*)dst, num2 * num, num, num2);
        }
    }

    /// <summary>
    /// Same shape check as fei, reading src's dimensions at offsets 12 and 16, the fields fgz and
    /// fgy return.
    /// </summary>
    internal static unsafe void feq(Eigen.df* dst, Eigen.lo* src, Eigen.@internal.lt* __unnamed002)
    {
        int num = *(int*)((byte*)src + 12);
        int num2 = *(int*)((byte*)src + 16);
        bool flag;
        if (*(int*)((byte*)dst + 4) != num || *(int*)((byte*)dst + 8) != num2)
        {
            if (num != 0 && num2 != 0)
            {
                flag = num > 2147483647 / num2;
            }
            else
            {
                flag = false;
            }
            if (flag)
            {
                cch();
            }
            cow((Eigen.eb*)dst, num2 * num, num, num2);
        }
    }

    internal static unsafe void fet(Eigen.mq* dst, Eigen.oj* src, Eigen.@internal.ol* __unnamed002)
    {
    }

    /// <summary>
    /// Swaps the argument order: ivf receives inner before outer, so callers pass outer first here
    /// and the callee gets them reversed.
    /// </summary>
    internal static unsafe void feu(Eigen.@internal.akg* a, int outer, int inner)
    {
        ivf(a, inner, outer);
    }

    internal static unsafe void fev(Eigen.@internal.aki* A_0, int A_1, int A_2)
    {
    }

    /// <summary>
    /// Same swap as feu, forwarding inner then outer to ivg.
    /// </summary>
    internal static unsafe void fex(Eigen.@internal.akk* a, int outer, int inner)
    {
        ivg(a, inner, outer);
    }

    internal static unsafe void ffa(Eigen.@internal.akw* A_0, int A_1, int A_2)
    {
    }

    /// <summary>
    /// Returns 0 without reading m; ffi, fkf, fkg, fkk, fqk, flg and flh also return a constant 0.
    /// </summary>
    internal static unsafe int ffg(Eigen.afn* m)
    {
        return 0;
    }

    internal static unsafe double ffh(Eigen.@internal.jr* b, __m128d* a)
    {
        return iul(a);
    }

    internal static unsafe int ffi(Eigen.afo* m)
    {
        return 0;
    }

    /// <summary>
    /// Returns the double at a's start whatever index is passed, so every index yields the same
    /// value; both ffk overloads and fkm follow the same rule for their types.
    /// </summary>
    internal static unsafe double ffj(Eigen.@internal.ajp* a, int index)
    {
        return *(double*)a;
    }

    internal static unsafe double ffk(Eigen.@internal.aju* a, int row, int col)
    {
        return *(double*)a;
    }

    internal static unsafe void ffl(Eigen.all* a, void* A_0)
    {
    }

    internal static unsafe void ffn(Eigen.@internal.alu* a)
    {
    }

    internal static unsafe void ffo(Eigen.@internal.alv* a)
    {
    }

    internal static unsafe void ffq(Eigen.@internal.alx* a)
    {
    }

    internal static unsafe void ffr(Eigen.@internal.aly* a)
    {
    }

    internal static unsafe void fft(Eigen.@internal.ama* a)
    {
    }

    internal static unsafe void ffu(Eigen.@internal.amb* a)
    {
    }

    internal static unsafe void ffv(Eigen.@internal.amc* a)
    {
    }

    internal static unsafe void ffw(Eigen.@internal.amd* a)
    {
    }

    internal static unsafe void ffx(Eigen.@internal.ame* a)
    {
    }

    internal static unsafe void ffy(Eigen.@internal.amf* a)
    {
    }

    internal static unsafe void ffz(Eigen.@internal.amg* a)
    {
    }

    internal static unsafe void fga(Eigen.@internal.amh* a)
    {
    }

    internal static unsafe void fgb(Eigen.@internal.ami* a)
    {
    }

    /// <summary>
    /// Fills a four-slot record of 32-bit addresses in the order dst (0), src (4), func (8),
    /// dstExpr (12) and returns a; fgg, fhi, fhp, fkw, fkz, flb and fle lay out their records
    /// identically.
    /// </summary>
    internal static unsafe Eigen.@internal.amk* fgd(Eigen.@internal.amk* a, Eigen.@internal.pq* dst, Eigen.@internal.alv* src, Eigen.@internal.lt* func, Eigen.df* dstExpr)
    {
        *(int*)a = (int)dst;
        *(int*)((byte*)a + 4) = (int)src;
        *(int*)((byte*)a + 8) = (int)func;
        *(int*)((byte*)a + 12) = (int)dstExpr;
        return a;
    }

    /// <summary>
    /// Initializes a through fcz, viewing a as akc and xpr as kf without changing either address,
    /// then returns a; fhl does the same for aly.
    /// </summary>
    internal static unsafe Eigen.@internal.alv* fge(Eigen.@internal.alv* a, Eigen.kj* xpr)
    {
        fcz((Eigen.@internal.akc*)a, (Eigen.kf*)xpr);
        return a;
    }

    internal static unsafe Eigen.@internal.amm* fgg(Eigen.@internal.amm* a, Eigen.@internal.pq* dst, Eigen.@internal.alu* src, Eigen.@internal.lt* func, Eigen.df* dstExpr)
    {
        *(int*)a = (int)dst;
        *(int*)((byte*)a + 4) = (int)src;
        *(int*)((byte*)a + 8) = (int)func;
        *(int*)((byte*)a + 12) = (int)dstExpr;
        return a;
    }

    /// <summary>
    /// Reads a base address from a's first 4 bytes and steps index doubles past it; the index is
    /// widened to long before multiplying by 8, so the byte offset is computed in 64 bits, e.g.
    /// base 1000 and index 3 give 1024. fgs, ejj, fhy and fih compute the same way.
    /// </summary>
    internal static unsafe double* fgq(Eigen.@internal.aje* a, int index)
    {
        return (double*)((long)*(int*)a + (long)index * 8L);
    }

    internal static unsafe double* fgs(Eigen.@internal.ain* a, int index)
    {
        return (double*)((long)*(int*)a + (long)index * 8L);
    }

    /// <summary>
    /// Returns the same address typed as alf with no offset; fgu, fij, fik, fit, fmb, fmc, fmd,
    /// fme, fmh, fmk, fmp and fnk are likewise plain retypings.
    /// </summary>
    internal static unsafe Eigen.alf* fgt(Eigen.ams* a)
    {
        return (Eigen.alf*)a;
    }

    internal static unsafe Eigen.mq* fgu(Eigen.py* a)
    {
        return (Eigen.mq*)a;
    }

    internal static unsafe double* ejj(Eigen.@internal.ps* a, int index)
    {
        return (double*)((long)*(int*)a + (long)index * 8L);
    }

    /// <summary>
    /// Returns the int at offset 40, the field fep compares as the source's second dimension; fgx
    /// returns the first one at offset 36.
    /// </summary>
    internal static unsafe int fgw(Eigen.lq* a)
    {
        return *(int*)((byte*)a + 40);
    }

    internal static unsafe int fgx(Eigen.lq* a)
    {
        return *(int*)((byte*)a + 36);
    }

    /// <summary>
    /// Returns the int at offset 16, which feq reads as the source's second dimension; fgz gives
    /// offset 12, the first.
    /// </summary>
    internal static unsafe int fgy(Eigen.lo* a)
    {
        return *(int*)((byte*)a + 16);
    }

    internal static unsafe int fgz(Eigen.lo* a)
    {
        return *(int*)((byte*)a + 12);
    }

    /// <summary>
    /// Same base-plus-index scheme as fgq but over 4-byte ints, e.g. base 2000 and index 5 give
    /// 2020.
    /// </summary>
    internal static unsafe int* fha(Eigen.dv* a, int index)
    {
        return (int*)((long)*(int*)a + (long)index * 4L);
    }

    internal static unsafe Eigen.amu* fhe(Eigen.amu* a)
    {
        return a;
    }

    internal static unsafe Eigen.@internal.amv* fhi(Eigen.@internal.amv* a, Eigen.@internal.pq* dst, Eigen.@internal.alv* src, Eigen.@internal.lt* func, Eigen.df* dstExpr)
    {
        *(int*)a = (int)dst;
        *(int*)((byte*)a + 4) = (int)src;
        *(int*)((byte*)a + 8) = (int)func;
        *(int*)((byte*)a + 12) = (int)dstExpr;
        return a;
    }

    internal static unsafe Eigen.@internal.aly* fhl(Eigen.@internal.aly* a, Eigen.kj* xpr)
    {
        fcz((Eigen.@internal.akc*)a, (Eigen.kf*)xpr);
        return a;
    }

    internal static unsafe Eigen.@internal.amw* fhp(Eigen.@internal.amw* a, Eigen.@internal.pq* dst, Eigen.@internal.alu* src, Eigen.@internal.lt* func, Eigen.df* dstExpr)
    {
        *(int*)a = (int)dst;
        *(int*)((byte*)a + 4) = (int)src;
        *(int*)((byte*)a + 8) = (int)func;
        *(int*)((byte*)a + 12) = (int)dstExpr;
        return a;
    }

    /// <summary>
    /// Follows the address stored at offset 16 of alt and returns it as agz; fip and fiq then reach
    /// into that object at offsets 4 and 80.
    /// </summary>
    internal static unsafe Eigen.agz* fhu(Eigen.@internal.alt* a)
    {
        return (Eigen.agz*)(*(int*)((byte*)a + 16));
    }

    internal static unsafe double* fhy(Eigen.@internal.aje* a, int index)
    {
        return (double*)((long)*(int*)a + (long)index * 8L);
    }

    internal static unsafe Eigen.amx* fia(Eigen.amx* a)
    {
        return a;
    }

    /// <summary>
    /// Offset 8 here, while fic reads offset 4 of the same object.
    /// </summary>
    internal static unsafe int fib(Eigen.mj* a)
    {
        return *(int*)((byte*)a + 8);
    }

    internal static unsafe int fic(Eigen.mj* a)
    {
        return *(int*)((byte*)a + 4);
    }

    internal static unsafe int* iyz(Eigen.dx* a)
    {
        return (int*)(*(int*)a);
    }

    internal static unsafe double* fih(Eigen.@internal.ain* a, int index)
    {
        return (double*)((long)*(int*)a + (long)index * 8L);
    }

    internal static unsafe Eigen.amy* fii(Eigen.amy* a)
    {
        return a;
    }

    internal static unsafe Eigen.kq* fij(Eigen.kk* a)
    {
        return (Eigen.kq*)a;
    }

    internal static unsafe Eigen.kf* fik(Eigen.kj* a)
    {
        return (Eigen.kf*)a;
    }

    internal static unsafe Eigen.@internal.amb* fil(Eigen.@internal.amb* a)
    {
        return a;
    }

    /// <summary>
    /// Delegates setup to fiv with a viewed as amh, then returns a; fis and fiu do the same for ame
    /// and amg, so all three share one initializer.
    /// </summary>
    internal static unsafe Eigen.@internal.amc* fio(Eigen.@internal.amc* a, Eigen.aey* xpr)
    {
        fiv((Eigen.@internal.amh*)a, xpr);
        return a;
    }

    /// <summary>
    /// Returns an interior address 4 bytes into a, not a copy; writes through it change a itself.
    /// </summary>
    internal static unsafe Eigen.aey* fip(Eigen.agz* a)
    {
        return (Eigen.aey*)((byte*)a + 4);
    }

    internal static unsafe Eigen.@internal.aex* fiq(Eigen.agz* a)
    {
        return (Eigen.@internal.aex*)((byte*)a + 80);
    }

    internal static unsafe Eigen.@internal.amf* fir(Eigen.@internal.amf* a)
    {
        return a;
    }

    internal static unsafe Eigen.@internal.ame* fis(Eigen.@internal.ame* a, Eigen.aey* block)
    {
        fiv((Eigen.@internal.amh*)a, block);
        return a;
    }

    internal static unsafe Eigen.kf* fit(Eigen.kq* a)
    {
        return (Eigen.kf*)a;
    }

    internal static unsafe Eigen.@internal.amg* fiu(Eigen.@internal.amg* a, Eigen.aey* block)
    {
        fiv((Eigen.@internal.amh*)a, block);
        return a;
    }

    internal static unsafe Eigen.@internal.ami* fiw(Eigen.@internal.ami* a)
    {
        return a;
    }

    internal static unsafe double* fix(Eigen.afq* a)
    {
        return (double*)(*(int*)a);
    }

    internal static unsafe int fiy(Eigen.@internal.afm* a)
    {
        return *(int*)((byte*)a + 72);
    }

    /// <summary>
    /// Passes the address of the sub-object at offset 12 of a to dxd and returns its result, while
    /// fiy reads offset 72 directly.
    /// </summary>
    internal static unsafe int fiz(Eigen.@internal.afm* a)
    {
        return dxd((Eigen.@internal.nt*)((byte*)a + 12));
    }

    /// <summary>
    /// Stores rows at offset 4 and copies the first double of func into offset 16, then returns a;
    /// fpk makes the same writes.
    /// </summary>
    internal static unsafe Eigen.ok* fjg(Eigen.ok* a, int rows, int cols, Eigen.@internal.kh* func)
    {
        *(int*)((byte*)a + 4) = rows;
        *(double*)((byte*)a + 16) = *(double*)func;
        return a;
    }

    internal static unsafe void fjt(Eigen.qm* A_0)
    {
    }

    internal static unsafe void fju(Eigen.uf* A_0)
    {
    }

    internal static unsafe void fjv(Eigen.qu* A_0)
    {
    }

    internal static unsafe void fjw(Eigen.qn* A_0)
    {
    }

    internal static unsafe void fjx(Eigen.tx* A_0)
    {
    }

    internal static unsafe void fjy(Eigen.qy* A_0)
    {
    }

    internal static unsafe void fkc(Eigen.mq* A_0)
    {
    }

    internal static unsafe void fkd(Eigen.oj* A_0)
    {
    }

    /// <summary>
    /// Views lhs as rh without moving it and forwards everything to fxu; fqg is identical.
    /// </summary>
    internal static unsafe void fke(Eigen.df* dst, Eigen.pz* lhs, Eigen.mq* rhs, double* alpha)
    {
        fxu(dst, (Eigen.rh*)lhs, rhs, alpha);
    }

    internal static unsafe int fkf(Eigen.afn* m)
    {
        return 0;
    }

    internal static unsafe int fkg(Eigen.afo* m)
    {
        return 0;
    }

    internal static unsafe int fkk(Eigen.ahm* m)
    {
        return 0;
    }

    internal static unsafe double ffk(Eigen.@internal.aju* a, int index)
    {
        return *(double*)a;
    }

    internal static unsafe double fkm(Eigen.@internal.ajr* a, int index)
    {
        return *(double*)a;
    }

    internal static unsafe void fkn(Eigen.@internal.anh* a)
    {
    }

    internal static unsafe void fko(Eigen.@internal.ani* a)
    {
    }

    internal static unsafe void fkp(Eigen.@internal.anj* a)
    {
    }

    internal static unsafe void fkq(Eigen.@internal.ank* a)
    {
    }

    internal static unsafe void fkr(Eigen.@internal.anl* a)
    {
    }

    internal static unsafe void fks(Eigen.@internal.anm* a)
    {
    }

    internal static unsafe void fkt(Eigen.@internal.ann* a)
    {
    }

    internal static unsafe void fku(Eigen.@internal.ano* a)
    {
    }

    internal static unsafe Eigen.@internal.anq* fkw(Eigen.@internal.anq* a, Eigen.@internal.anj* dst, Eigen.@internal.abx* src, Eigen.@internal.lt* func, Eigen.oi* dstExpr)
    {
        *(int*)a = (int)dst;
        *(int*)((byte*)a + 4) = (int)src;
        *(int*)((byte*)a + 8) = (int)func;
        *(int*)((byte*)a + 12) = (int)dstExpr;
        return a;
    }

    internal static unsafe Eigen.@internal.ans* fkz(Eigen.@internal.ans* a, Eigen.@internal.ael* dst, Eigen.@internal.abx* src, Eigen.@internal.lt* func, Eigen.nl* dstExpr)
    {
        *(int*)a = (int)dst;
        *(int*)((byte*)a + 4) = (int)src;
        *(int*)((byte*)a + 8) = (int)func;
        *(int*)((byte*)a + 12) = (int)dstExpr;
        return a;
    }

    internal static unsafe Eigen.@internal.anu* flb(Eigen.@internal.anu* a, Eigen.@internal.ani* dst, Eigen.@internal.abz* src, Eigen.@internal.lt* func, Eigen.yq* dstExpr)
    {
        *(int*)a = (int)dst;
        *(int*)((byte*)a + 4) = (int)src;
        *(int*)((byte*)a + 8) = (int)func;
        *(int*)((byte*)a + 12) = (int)dstExpr;
        return a;
    }

    internal static unsafe Eigen.@internal.anw* fle(Eigen.@internal.anw* a, Eigen.@internal.pq* dst, Eigen.@internal.anh* src, Eigen.@internal.lt* func, Eigen.df* dstExpr)
    {
        *(int*)a = (int)dst;
        *(int*)((byte*)a + 4) = (int)src;
        *(int*)((byte*)a + 8) = (int)func;
        *(int*)((byte*)a + 12) = (int)dstExpr;
        return a;
    }

    internal static unsafe Eigen.@internal.anh* flf(Eigen.@internal.anh* a, Eigen.tq* n)
    {
        return a;
    }

    internal static unsafe int flg(Eigen.adz* A_0)
    {
        return 0;
    }

    internal static unsafe int flh(Eigen.adw* A_0)
    {
        return 0;
    }

    /// <summary>
    /// Always returns a null pointer, so the result must not be dereferenced.
    /// </summary>
    internal static unsafe double* flk(Eigen.@internal.aoa* a)
    {
        return null;
    }

    internal static unsafe double fll(double* x)
    {
        return *x;
    }

    /// <summary>
    /// Writes the data address as a 32-bit int at offset 0 and stride at offset 4; fln, fne and fnf
    /// build the same two-field layout for their types.
    /// </summary>
    internal static unsafe Eigen.@internal.aoc* flm(Eigen.@internal.aoc* a, double* data, int stride)
    {
        *(int*)a = (int)data;
        *(int*)((byte*)a + 4) = stride;
        return a;
    }

    internal static unsafe Eigen.@internal.aod* fln(Eigen.@internal.aod* a, double* data, int stride)
    {
        *(int*)a = (int)data;
        *(int*)((byte*)a + 4) = stride;
        return a;
    }

    /// <summary>
    /// Stores dataPtr at offset 0 and size at offset 4, the same layout fnd and fny use with
    /// vecSize.
    /// </summary>
    internal static unsafe Eigen.aoe* flo(Eigen.aoe* a, double* dataPtr, int size, Eigen.qv* stride)
    {
        *(int*)a = (int)dataPtr;
        *(int*)((byte*)a + 4) = size;
        return a;
    }

    /// <summary>
    /// Returns the constant 1.0 for any input; flu, flw and flz do the same, while flq, flv, flx
    /// and fma hand their argument back unchanged.
    /// </summary>
    internal static unsafe double flp(Eigen.mn* A_0)
    {
        return 1.0;
    }

    internal static unsafe Eigen.mn* flq(Eigen.mn* x)
    {
        return x;
    }

    /// <summary>
    /// Releases up to two blocks whose data addresses sit at offsets 0 and 4 of a; each slot is
    /// checked on its own, so a null first slot does not stop the second from being released.
    /// </summary>
    internal static unsafe void fls(Eigen.@internal.aoi* a)
    {
        double* value = (double*)(*(int*)a);
        if (value != null)
        {
            // The int stored in the 4 bytes just before the data is what goes to free, not the
            // data address itself; e.g. data at 1016 sends the value stored at 1012.
            free(*(int*)((byte*)value - 4));
        }
        value = (double*)(*(int*)((byte*)a + 4));
        if (value != null)
        {
            free(*(int*)((byte*)value - 4));
        }
    }

    internal static unsafe double flu(Eigen.df* A_0)
    {
        return 1.0;
    }

    internal static unsafe Eigen.df* flv(Eigen.df* x)
    {
        return x;
    }

    internal static unsafe double flw(Eigen.mq* A_0)
    {
        return 1.0;
    }

    internal static unsafe Eigen.mq* flx(Eigen.mq* x)
    {
        return x;
    }

    internal static unsafe double flz(Eigen.qk* A_0)
    {
        return 1.0;
    }

    internal static unsafe Eigen.qk* fma(Eigen.qk* x)
    {
        return x;
    }

    internal static unsafe Eigen.amz* fmb(Eigen.aon* a)
    {
        return (Eigen.amz*)a;
    }

    internal static unsafe Eigen.alo* fmc(Eigen.aoo* a)
    {
        return (Eigen.alo*)a;
    }

    internal static unsafe Eigen.alf* fmd(Eigen.ams* a)
    {
        return (Eigen.alf*)a;
    }

    internal static unsafe Eigen.wv* fme(Eigen.abh* a)
    {
        return (Eigen.wv*)a;
    }

    /// <summary>
    /// Returns the int at offset 8; fod reads the same field, and fmg reports a fixed 1 beside it.
    /// </summary>
    internal static unsafe int fmf(Eigen.adl* a)
    {
        return *(int*)((byte*)a + 8);
    }

    internal static unsafe int fmg(Eigen.adl* a)
    {
        return 1;
    }

    internal static unsafe Eigen.yq* fmh(Eigen.adl* a)
    {
        return (Eigen.yq*)a;
    }

    internal static unsafe double* izw(Eigen.sm* a)
    {
        return (double*)(*(int*)a);
    }

    internal static unsafe Eigen.sn* fmj(Eigen.sn* a)
    {
        return a;
    }

    internal static unsafe Eigen.nl* fmk(Eigen.wt* a)
    {
        return (Eigen.nl*)a;
    }

    /// <summary>
    /// Builds in b a block of a that starts at row 0, column 0, with height taken from the int at
    /// offset 4 of a and width n, by passing a as mq to fon; returns b. The aor overload does the
    /// same through foo.
    /// </summary>
    internal static unsafe Eigen.aoq* fml(Eigen.od* a, Eigen.aoq* b, int n)
    {
        fon((Eigen.@internal.aph*)b, (Eigen.mq*)a, 0, 0, *(int*)((byte*)a + 4), n);
        return b;
    }

    internal static unsafe Eigen.aor* fml(Eigen.od* a, Eigen.aor* b, int n)
    {
        foo((Eigen.@internal.api*)b, (Eigen.mq*)a, 0, 0, *(int*)((byte*)a + 4), n);
        return b;
    }

    /// <summary>
    /// Here n is passed as the height and the int at offset 8 of a as the width, starting at 0, 0,
    /// through dfn.
    /// </summary>
    internal static unsafe Eigen.qk* fmm(Eigen.od* a, Eigen.qk* b, int n)
    {
        dfn((Eigen.@internal.sd*)b, (Eigen.mq*)a, 0, 0, n, *(int*)((byte*)a + 8));
        return b;
    }

    /// <summary>
    /// Computes a column-major element address: fnp always returns 1, so num equals rowId, and fno
    /// supplies the stride from offset 24; e.g. stride 5, row 2, column 3 give (5*3 + 2) * 8 = 136
    /// bytes past the base at offset 0.
    /// </summary>
    internal static unsafe double* fmn(Eigen.nv* a, int rowId, int colId)
    {
        int num = fnp((Eigen.apa*)a) * rowId;
        return (double*)((long)*(int*)a + ((long)fno((Eigen.apa*)a) * (long)colId + (long)num) * 8L);
    }

    /// <summary>
    /// Same address formula as fmn, for np objects.
    /// </summary>
    internal static unsafe double* fmo(Eigen.np* a, int row, int col)
    {
        int num = fnp((Eigen.apa*)a) * row;
        return (double*)((long)*(int*)a + ((long)fno((Eigen.apa*)a) * (long)col + (long)num) * 8L);
    }

    internal static unsafe Eigen.oi* fmp(Eigen.ww* a)
    {
        return (Eigen.oi*)a;
    }

    /// <summary>
    /// Like fmn, but the stride is the int at offset 4 and the row needs no scaling; e.g. stride 4,
    /// row 1, column 2 give (4*2 + 1) * 8 = 72 bytes past the base.
    /// </summary>
    internal static unsafe double* iyu(Eigen.dh* a, int rowId, int colId)
    {
        return (double*)((long)*(int*)a + ((long)(*(int*)((byte*)a + 4)) * (long)colId + (long)rowId) * 8L);
    }

    internal static unsafe Eigen.@internal.anm* fmq(Eigen.@internal.anm* a)
    {
        return a;
    }

    internal static unsafe Eigen.@internal.ank* fmr(Eigen.@internal.ank* a)
    {
        return a;
    }

    internal static unsafe Eigen.aos* fms(Eigen.aos* a)
    {
        return a;
    }

    /// <summary>
    /// Reads the dstExpr slot at offset 12 that fkw fills, treats it as oi and returns dtq of it.
    /// </summary>
    internal static unsafe int fmu(Eigen.@internal.anq* a)
    {
        return dtq((Eigen.oi*)(*(int*)((byte*)a + 12)));
    }

    /// <summary>
    /// Reads the dstExpr slot at offset 12 that fle fills and returns cif applied to it as df.
    /// </summary>
    internal static unsafe int fnc(Eigen.@internal.anw* a)
    {
        return cif((Eigen.df*)(*(int*)((byte*)a + 12)));
    }

    internal static unsafe Eigen.aot* fnd(Eigen.aot* a, double* dataPtr, int vecSize)
    {
        *(int*)a = (int)dataPtr;
        *(int*)((byte*)a + 4) = vecSize;
        return a;
    }

    internal static unsafe Eigen.@internal.aou* fne(Eigen.@internal.aou* a, double* data, int stride)
    {
        *(int*)a = (int)data;
        *(int*)((byte*)a + 4) = stride;
        return a;
    }

    internal static unsafe Eigen.@internal.aov* fnf(Eigen.@internal.aov* a, double* data, int stride)
    {
        *(int*)a = (int)data;
        *(int*)((byte*)a + 4) = stride;
        return a;
    }

    internal static unsafe double* fng(Eigen.aoe* a, double* ptr)
    {
        return ptr;
    }

    internal static unsafe Eigen.aow* fnh(Eigen.aow* a)
    {
        return a;
    }

    /// <summary>
    /// Initializes the leading part of a from xpr through fot, then records startRow, startCol,
    /// blockRows and blockCols at offsets 40, 44, 48 and 52; these are written after fot returns,
    /// so they are what remain there. foc and fop use the same layout.
    /// </summary>
    internal static unsafe Eigen.aoh* fni(Eigen.aoh* a, Eigen.aox* xpr, int startRow, int startCol, int blockRows, int blockCols)
    {
        fot((Eigen.aox*)a, xpr);
        *(int*)((byte*)a + 40) = startRow;
        *(int*)((byte*)a + 44) = startCol;
        *(int*)((byte*)a + 48) = blockRows;
        *(int*)((byte*)a + 52) = blockCols;
        return a;
    }

    internal static unsafe Eigen.aox* fnk(Eigen.aoy* a)
    {
        return (Eigen.aox*)a;
    }

    /// <summary>
    /// Zeroes five consecutive ints, offsets 0 through 16, and returns a.
    /// </summary>
    internal static unsafe Eigen.@internal.aoz* fnl(Eigen.@internal.aoz* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        *(int*)((byte*)a + 12) = 0;
        *(int*)((byte*)a + 16) = 0;
        return a;
    }

    /// <summary>
    /// Forwards to fon with a viewed as aph; foa does the same, and fnn and fob use foo with api
    /// instead.
    /// </summary>
    internal static unsafe Eigen.aoq* fnm(Eigen.aoq* a, Eigen.mq* xpr, int startRow, int startCol, int blockRows, int blockCols)
    {
        fon((Eigen.@internal.aph*)a, xpr, startRow, startCol, blockRows, blockCols);
        return a;
    }

    internal static unsafe Eigen.aor* fnn(Eigen.aor* a, Eigen.mq* xpr, int startRow, int startCol, int blockRows, int blockCols)
    {
        foo((Eigen.@internal.api*)a, xpr, startRow, startCol, blockRows, blockCols);
        return a;
    }

    /// <summary>
    /// Returns the stride at offset 24 used by fmn and fmo; fnp returns 1, which makes the row term
    /// in those formulas the raw row index.
    /// </summary>
    internal static unsafe int fno(Eigen.apa* a)
    {
        return *(int*)((byte*)a + 24);
    }

    internal static unsafe int fnp(Eigen.apa* a)
    {
        return 1;
    }

    internal static unsafe int fnq(Eigen.oi* a)
    {
        return 0;
    }

    /// <summary>
    /// Follows the address at offset 0 and returns it as df.
    /// </summary>
    internal static unsafe Eigen.df* fnr(Eigen.oi* a)
    {
        return (Eigen.df*)(*(int*)a);
    }

    /// <summary>
    /// Returns the address 12 bytes into a as aat, an interior pointer rather than a copy.
    /// </summary>
    internal static unsafe Eigen.@internal.aat* fns(Eigen.tq* a)
    {
        return (Eigen.@internal.aat*)((byte*)a + 12);
    }

    /// <summary>
    /// Each index moves (s + 1) elements, where s is the int at offset 4, so with s = 4 index 2
    /// lands 10 doubles, 80 bytes, past the base at offset 0; the multiplication happens in int
    /// before widening to long.
    /// </summary>
    internal static unsafe double* fnt(Eigen.@internal.anj* a, int index)
    {
        return (double*)((long)((*(int*)((byte*)a + 4) + 1) * index) * 8L + *(int*)a);
    }

    /// <summary>
    /// Picks the first argument; fnw picks the second.
    /// </summary>
    internal static int fnv(int outer, int inner)
    {
        return outer;
    }

    internal static int fnw(int outer, int inner)
    {
        return inner;
    }

    internal static unsafe Eigen.apb* fny(Eigen.apb* a, double* dataPtr, int vecSize)
    {
        *(int*)a = (int)dataPtr;
        *(int*)((byte*)a + 4) = vecSize;
        return a;
    }

    internal static unsafe Eigen.apc* fnz(Eigen.apc* a)
    {
        return a;
    }

    internal static unsafe Eigen.apd* foa(Eigen.apd* a, Eigen.mq* xpr, int startRow, int startCol, int blockRows, int blockCols)
    {
        fon((Eigen.@internal.aph*)a, xpr, startRow, startCol, blockRows, blockCols);
        return a;
    }

    internal static unsafe Eigen.ape* fob(Eigen.ape* a, Eigen.mq* xpr, int startRow, int startCol, int blockRows, int blockCols)
    {
        foo((Eigen.@internal.api*)a, xpr, startRow, startCol, blockRows, blockCols);
        return a;
    }

    internal static unsafe Eigen.apf* foc(Eigen.apf* a, Eigen.aox* xpr, int startRow, int startCol, int blockRows, int blockCols)
    {
        fot((Eigen.aox*)a, xpr);
        *(int*)((byte*)a + 40) = startRow;
        *(int*)((byte*)a + 44) = startCol;
        *(int*)((byte*)a + 48) = blockRows;
        *(int*)((byte*)a + 52) = blockCols;
        return a;
    }

    internal static unsafe int fod(Eigen.adl* a)
    {
        return *(int*)((byte*)a + 8);
    }

    internal static unsafe double* foe(Eigen.aad* a)
    {
        return (double*)(*(int*)a);
    }

    internal static unsafe int fog(Eigen.apa* a)
    {
        return *(int*)((byte*)a + 24);
    }

    internal static unsafe int foh(Eigen.apa* a)
    {
        return 1;
    }

    /// <summary>
    /// Retypes a as oi and returns dtq of it, the same call fmu makes on the address stored in an
    /// anq record.
    /// </summary>
    internal static unsafe int foi(Eigen.ww* a)
    {
        return dtq((Eigen.oi*)a);
    }

    internal static unsafe Eigen.@internal.ano* foj(Eigen.@internal.ano* a)
    {
        return a;
    }

    internal static unsafe int fok(Eigen.@internal.anj* a)
    {
        return 0;
    }

    internal static unsafe int fol(Eigen.@internal.anj* a)
    {
        return 0;
    }

    internal static unsafe Eigen.apg* fom(Eigen.apg* a)
    {
        return a;
    }

    internal static unsafe Eigen.@internal.apj* fop(Eigen.@internal.apj* a, Eigen.aox* xpr, int startRow, int startCol, int blockRows, int blockCols)
    {
        fot((Eigen.aox*)a, xpr);
        *(int*)((byte*)a + 40) = startRow;
        *(int*)((byte*)a + 44) = startCol;
        *(int*)((byte*)a + 48) = blockRows;
        *(int*)((byte*)a + 52) = blockCols;
        return a;
    }

    internal static unsafe double* izy(Eigen.aad* a)
    {
        return (double*)(*(int*)a);
    }

    /// <summary>
    /// Returns the int at offset 48; its pair fos returns 1.
    /// </summary>
    internal static unsafe int foq(Eigen.@internal.zt* a)
    {
        return *(int*)((byte*)a + 48);
    }

    internal static unsafe int fos(Eigen.@internal.zt* a)
    {
        return 1;
    }

    internal static unsafe Eigen.apk* fou(Eigen.apk* a)
    {
        return a;
    }

    /// <summary>
    /// Stores dataPtr, rows and cols at offsets 0, 4 and 8 and returns a; fox and fpb write the
    /// same three-field layout.
    /// </summary>
    internal static unsafe Eigen.apl* fov(Eigen.apl* a, double* dataPtr, int rows, int cols)
    {
        *(int*)a = (int)dataPtr;
        *(int*)((byte*)a + 4) = rows;
        *(int*)((byte*)a + 8) = cols;
        return a;
    }

    /// <summary>
    /// Copies the int at offset 36 into offset 48 of the same object; foy does the same for api.
    /// </summary>
    internal static unsafe void fow(Eigen.@internal.aph* a)
    {
        *(int*)((byte*)a + 48) = *(int*)((byte*)a + 36);
    }

    internal static unsafe Eigen.apm* fox(Eigen.apm* a, double* dataPtr, int rows, int cols)
    {
        *(int*)a = (int)dataPtr;
        *(int*)((byte*)a + 4) = rows;
        *(int*)((byte*)a + 8) = cols;
        return a;
    }

    internal static unsafe void foy(Eigen.@internal.api* a)
    {
        *(int*)((byte*)a + 48) = *(int*)((byte*)a + 36);
    }

    internal static unsafe Eigen.apn* foz(Eigen.apn* a)
    {
        return a;
    }

    internal static unsafe Eigen.apo* fpa(Eigen.apo* a)
    {
        return a;
    }

    internal static unsafe Eigen.app* fpb(Eigen.app* a, double* dataPtr, int rows, int cols)
    {
        *(int*)a = (int)dataPtr;
        *(int*)((byte*)a + 4) = rows;
        *(int*)((byte*)a + 8) = cols;
        return a;
    }

    internal static unsafe Eigen.apq* fpc(Eigen.apq* a)
    {
        return a;
    }

    internal static unsafe Eigen.apr* fpd(Eigen.apr* a)
    {
        return a;
    }

    internal static unsafe Eigen.aps* fpe(Eigen.aps* a)
    {
        return a;
    }

    internal static unsafe Eigen.apt* fpf(Eigen.apt* a)
    {
        return a;
    }

    internal static unsafe Eigen.ok* fpk(Eigen.ok* a, int rows, int cols, Eigen.@internal.kh* func)
    {
        *(int*)((byte*)a + 4) = rows;
        *(double*)((byte*)a + 16) = *(double*)func;
        return a;
    }

    /// <summary>
    /// Unlike fjg and fpk, writes cols at offset 4 and puts the copied double at offset 8 instead
    /// of 16.
    /// </summary>
    internal static unsafe Eigen.amz* fpl(Eigen.amz* a, int rows, int cols, Eigen.@internal.kh* func)
    {
        *(int*)((byte*)a + 4) = cols;
        *(double*)((byte*)a + 8) = *(double*)func;
        return a;
    }

    internal static unsafe void fqg(Eigen.df* dst, Eigen.pz* lhs, Eigen.mq* rhs, double* alpha)
    {
        fxu(dst, (Eigen.rh*)lhs, rhs, alpha);
    }

    /// <summary>
    /// Same shape check as fei, with src's dimensions at offsets 4 and 8.
    /// </summary>
    internal static unsafe void fqh(Eigen.df* dst, Eigen.tq* src, Eigen.@internal.lt* __unnamed002)
    {
        int num = *(int*)((byte*)src + 4);
        int num2 = *(int*)((byte*)src + 8);
        bool flag;
        if (*(int*)((byte*)dst + 4) != num || *(int*)((byte*)dst + 8) != num2)
        {
            if (num != 0 && num2 != 0)
            {
                flag = num > 2147483647 / num2;
            }
            else
            {
                flag = false;
            }
            if (flag)
            {
                cch();
            }
            cow((Eigen.eb*)dst, num2 * num, num, num2);
        }
    }

    internal static unsafe void fqi(Eigen.yq* dst, Eigen.dn* src, Eigen.@internal.lt* __unnamed002)
    {
    }

    internal static unsafe void fqj(Eigen.nl* dst, Eigen.ok* src, Eigen.@internal.lt* __unnamed002)
    {
    }

    internal static unsafe int fqk(Eigen.ahm* m)
    {
        return 0;
    }

    /// <summary>
    /// Calls dtq on dst and discards what it returns.
    /// </summary>
    internal static unsafe void fql(Eigen.oi* dst, Eigen.ok* src, Eigen.@internal.lt* __unnamed002)
    {
        dtq(dst);
    }

    /// <summary>
    /// Releases the block for ptr by passing the int stored 4 bytes before it to free, as fls does;
    /// a null ptr is skipped.
    /// </summary>
    internal static unsafe void fqo(double* ptr, uint size)
    {
        if (ptr != null)
        {
            free(*(int*)((uint)ptr - 4u));
        }
    }

    /// <summary>
    /// Forwards the three pointers and the thread count to fxw unchanged.
    /// </summary>
    internal static unsafe void fqp(int* k, int* m, int* n, int num_threads)
    {
        fxw(k, m, n, num_threads);
    }

    /// <summary>
    /// Returns the value of an identity matrix at (row, col): 1.0 on the diagonal and 0.0
    /// elsewhere, e.g. (2,2) gives 1.0 and (2,3) gives 0.0; a itself is not consulted.
    /// </summary>
    internal static unsafe double fqr(Eigen.@internal.anh* a, int row, int col)
    {
        double value;
        if (row == col)
        {
            value = 1.0;
        }
        else
        {
            value = 0.0;
        }
        return value;
    }

    internal static unsafe void fqs(Eigen.apb* a, void* A_0)
    {
    }

    internal static unsafe void fqt(Eigen.apl* a, void* A_0)
    {
    }
}
