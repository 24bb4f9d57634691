using MIVELIX.DLL;
using System;
using System.Runtime.InteropServices;

namespace MIVELIX.DLL
{
    /// <summary>
    /// COM Object Classes
    /// </summary>
    [Guid("2202C407-0783-4641-8BA5-95C7FEF0817B")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MivelixServiceImpl : MivelixService
    {
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="user_code">工号</param>
        /// <returns></returns>
        [DispId(1)]
        public string UserLogin(string user_code)
        {
            // The operator number goes on unchanged, and the string built by DataAbstr comes back
            // as is. Nothing is checked here.
            return DataAbstr.GetInstance().UserLogin(user_code);
        }

        /// <summary>
        /// 【工序开启】获取电池数据
        /// </summary>
        /// <param name="sfc_no">工序号</param>
        /// <returns></returns>
        [DispId(2)]
        public string GetData(string sfc_no)
        {
            // Like every method in this class, this only forwards to DataAbstr.GetInstance(). Any
            // exception raised there reaches the COM caller as a failed call.
            return DataAbstr.GetInstance().GetData(sfc_no);
        }

        /// <summary>
        /// 获取工艺路线
        /// </summary>
        /// <param name="tech_no">工艺号</param>
        /// <returns></returns>
        [DispId(3)]
        public string GetTechnologyStandard(string tech_no)
        {
            // DispId 3 and DispId 4 share one name. COM has no overloading, so late-bound callers
            // tell them apart by these ids, which must not be renumbered.
            return DataAbstr.GetInstance().GetTechnologyStandard(tech_no);
        }

        /// <summary>
        /// 获取指定工序的SOP标准
        /// </summary>
        /// <param name="tech_no">工艺路线号</param>
        /// <param name="opeation_id">工序ID</param>
        /// <returns></returns>
        [DispId(4)]
        public string GetTechnologyStandard(string tech_no, string opeation_id)
        {
            // Both keys are passed on as given. A blank operation id is not rejected at this
            // layer.
            return DataAbstr.GetInstance().GetTechnologyStandard(tech_no, opeation_id);
        }

        /// <summary>
        /// 获取工单信息
        /// </summary>
        /// <param name="shop_order">工单号</param>
        /// <returns></returns>
        [DispId(5)]
        public string GetShopOrderInfo(string shop_order)
        {
            // The shop order number is forwarded untouched.
            return DataAbstr.GetInstance().GetShopOrderInfo(shop_order);
        }

        /// <summary>
        /// 数据上传[S]-完工工序(例：产品装配完成)
        /// </summary>
        /// <param name="resource_id">设备号</param>
        /// <param name="cz_date">设备时间</param>
        /// <param name="status">工序状态(2:完工)</param>
        /// <param name="jsonData">数据详情(格式例：{"pallet_no":"MO-00010001-0001","actual_qty":20})</param>
        /// <returns></returns>
        [DispId(6)]
        public string UploadData_S(string resource_id, string cz_date, string status, string jsonData)
        {
            // status is text. The doc names "2" as finished, and any other value is passed on
            // without a check. jsonData is raw text and is not parsed here.
            return DataAbstr.GetInstance().UploadData_S(resource_id, cz_date, status, jsonData);
        }

        /// <summary>
        /// 数据上传[W]-暂停工序(例：设备故障)
        /// </summary>
        /// <param name="resource_id">设备号</param>
        /// <param name="cz_date">设备时间</param>
        /// <param name="jsonData">数据详情(格式例：{"TF":"NG-0001"})</param>
        /// <returns></returns>
        [DispId(7)]
        public string UploadData_W(string resource_id, string cz_date, string jsonData)
        {
            // This pause upload takes no status argument, unlike UploadData_S.
            return DataAbstr.GetInstance().UploadData_W(resource_id, cz_date, jsonData);
        }

        /// <summary>
        /// 数据上传[P]-数据采集(例：重量测试、电压测试)
        /// </summary>
        /// <param name="resource_id">设备号</param>
        /// <param name="cz_date">设备时间</param>
        /// <param name="jsonData">数据详情(格式例：{"Output_Voltage":4.1,"Weight":20})</param>
        /// <returns></returns>
        [DispId(8)]
        public string UploadData_P(string resource_id, string cz_date, string jsonData)
        {
            // DispId 8 is the form without a barcode. DispId 9 adds sfc for a barcode or
            // sub-barcode.
            return DataAbstr.GetInstance().UploadData_P(resource_id, cz_date, jsonData);
        }

        /// <summary>
        /// 数据上传[P]-数据采集(拆包)
        /// </summary>
        /// <param name="resource_id">设备号</param>
        /// <param name="cz_date">设备时间</param>
        /// <param name="jsonData">数据详情(格式例：{"Output_Voltage":4.1,"Weight":20})</param>
        /// <param name="sfc">条码/子条码</param>
        /// <returns></returns>
        [DispId(9)]
        public string UploadData_P(string resource_id, string cz_date, string jsonData, string sfc)
        {
            // sfc is appended as the last argument, so DispId 8 callers only add one value.
            return DataAbstr.GetInstance().UploadData_P(resource_id, cz_date, jsonData, sfc);
        }

        /// <summary>
        /// 数据上传[F]-结束条码
        /// </summary>
        /// <param name="sfc">条码</param>
        /// <param name="resource_id">设备号</param>
        /// <param name="cz_date">设备时间</param>
        /// <param name="cz_user">操作人工号</param>
        /// <param name="flag">OK or NG(take note:"1"=OK 2="NG")</param>
        /// <param name="ng_code">Ng类型</param>
        /// <param name="jsonData">数据详情(格式例：{"pallet_no":"MO-00010001-0001","actual_qty":20})</param>
        /// <returns></returns>
        [DispId(10)]
        public string UploadData_F(string sfc, string resource_id, string cz_date, string cz_user, string flag, string ng_code, string jsonData)
        {
            // flag is text, "1" for OK and "2" for NG as documented above. No mapping or
            // validation happens here.
            return DataAbstr.GetInstance().UploadData_F(sfc, resource_id, cz_date, cz_user, flag, ng_code, jsonData);
        }

        /// <summary>
        /// 数据上传[F]-结束条码
        /// </summary>
        /// <param name="sfc">条码</param>
        /// <param name="resource_id">设备号</param>
        /// <param name="cz_date">设备时间</param>
        /// <param name="cz_user">操作人工号</param>
        /// <param name="flag">OK or NG(take note:"1"=OK 2="NG")</param>
        /// <param name="ng_code">Ng类型</param>
        /// <param name="jsonData">数据详情(格式例：{"pallet_no":"MO-00010001-0001","actual_qty":20})</param>
        /// <param name="opeation_id">工序ID</param>
        /// <returns></returns>
        [DispId(11)]
        public string UploadData_F(string sfc, string resource_id, string cz_date, string cz_user, string flag, string ng_code, string jsonData, string opeation_id)
        {
            // The argument order matches DispId 10, with opeation_id appended last.
            return DataAbstr.GetInstance().UploadData_F(sfc, resource_id, cz_date, cz_user, flag, ng_code, jsonData, opeation_id);
        }

        /// <summary>
        /// 数据上传[F]-结束条码
        /// </summary>
        /// <param name="resource_id">设备号</param>
        /// <param name="cz_date">设备时间</param>
        /// <param name="cz_user">操作人工号</param>
        /// <param name="jsonData">数据详情(格式例：[{"pallet_no":"MO-00010001-0001"}])</param>
        /// <returns></returns>
        [DispId(12)]
        public string UploadData_F(string resource_id, string cz_date, string cz_user, string jsonData)
        {
            // This batch form has no sfc, flag or ng_code. Per the example, jsonData here is a
            // JSON array, not an object.
            return DataAbstr.GetInstance().UploadData_F(resource_id, cz_date, cz_user, jsonData);
        }

        /// <summary>
        /// 获取批次
        /// </summary>
        /// <param name="resource_id">设备号</param>
        /// <param name="batch_no">批次</param>
        /// <param name="shop_order">工单号</param>
        /// <returns></returns>
        [DispId(13)]
        public string GetBatchInfo(string resource_id, string batch_no, string shop_order)
        {
            // All three keys are strings, so swapping batch_no and shop_order would not be caught
            // here.
            return DataAbstr.GetInstance().GetBatchInfo(resource_id, batch_no, shop_order);
        }

        /// <summary>
        /// 数据上传[A]-通用采集
        /// </summary>
        /// <param name="sfc">条码</param>
        /// <param name="resource_id">设备号</param>
        /// <param name="jsonData">数据详情(格式例：{"pallet_no":"MO-00010001-0001","actual_qty":20})</param>
        /// <param name="create_user">创建人</param>
        /// <param name="create_date">创建时间</param>
        /// <returns></returns>
        [DispId(14)]
        public string UploadData_A(string sfc, string resource_id, string jsonData, string create_user, string create_date)
        {
            // Mind the order: sfc comes before resource_id and create_user before create_date,
            // unlike UploadData_F where cz_date precedes cz_user.
            return DataAbstr.GetInstance().UploadData_A(sfc, resource_id, jsonData, create_user, create_date);
        }

        /// <summary>
        /// 【OCV】-计算K值
        /// </summary>
        /// <param name="sfc">条码</param>
        /// <param name="type">低温/常温</param>
        /// <param name="i_v">I采样电压</param>
        /// <param name="i_time">I采样时间(s)</param>
        /// <param name="cell_type">Cell类型</param>
        /// <returns></returns>
        [DispId(15)]
        public string GetOcvKValue(string sfc, string type, string i_v, string i_time, string cell_type)
        {
            // i_v and i_time arrive as strings. Any numeric parsing, and the K value itself, come
            // from DataAbstr.
            return DataAbstr.GetInstance().GetOcvKValue(sfc, type, i_v, i_time, cell_type);
        }

        /// <summary>
        /// 操作员号
        /// </summary>
        /// <returns></returns>
        [DispId(16)]
        public string OP_NO()
        {
            // This returns the stored constant. No database or DataAbstr call is made.
            return Comm.Constant.OP_NO;
        }

        /// <summary>
        /// 资源组
        /// </summary>
        /// <returns></returns>
        [DispId(17)]
        public string RS_NO()
        {
            // Same as OP_NO: a plain read of Comm.Constant with no lookup.
            return Comm.Constant.RS_NO;
        }

        /// <summary>
        /// 站点
        /// </summary>
        /// <returns></returns>
        [DispId(18)]
        public string SITE()
        {
            // Same pattern for the site value.
            return Comm.Constant.SITE;
        }

        /// <summary>
        /// 获取工单Ruless
        /// </summary>
        /// <param name="work_order">工单号</param>
        /// <returns></returns>
        [DispId(19)]
        public string GetWorkOrderRules(string work_order)
        {
            // The work order number is forwarded untouched.
            return DataAbstr.GetInstance().GetWorkOrderRules(work_order);
        }

        /// <summary>
        /// 获取CELL等级
        /// </summary>
        /// <param name="cell_barcode"></param>
        /// <returns></returns>
        [DispId(20)]
        public string GetCellLevel(string cell_barcode)
        {
            // A blank barcode is not rejected at this layer.
            return DataAbstr.GetInstance().GetCellLevel(cell_barcode);
        }

        /// <summary>
        /// 获取CELL炉次
        /// </summary>
        /// <param name="cellbarcode">CELL工单条码</param>
        /// <param name="startLot">起始炉次</param>
        /// <param name="endLot">终止炉次</param>
        /// <returns></returns>
        [DispId(21)]
        public string GetCellLots(string cellbarcode, string startLot, string endLot)
        {
            // startLot and endLot are passed as given, and their order is not checked here.
            return DataAbstr.GetInstance().GetCellLots(cellbarcode, startLot, endLot);
        }

        /// <summary>
        /// 获取限流板测试数据
        /// </summary>
        /// <param name="pcb_barcode">条码</param>
        /// <returns></returns>
        [DispId(22)]
        public string GetPcbTestResult(string pcb_barcode)
        {
            // The board barcode is forwarded unchanged.
            return DataAbstr.GetInstance().GetPcbTestResult(pcb_barcode);
        }

        /// <summary>
        /// 限流板上載
        /// </summary>
        /// <param name="cell_barcodes">CELL条码,多个用','隔开</param>
        /// <param name="xlb_barcode">限流板条码</param>
        /// <param name="ppid_barcode">PPID码</param>
        /// <param name="work_order">CELL工单</param>
        /// <param name="cell_type">CELL 类型</param>
        /// <param name="bind_date">上载时间</param>
        /// <param name="user">操作人</param>
        /// <param name="lervel">等级</param>
        /// <returns></returns>
        [DispId(23)]
        public string SetCellBindXlb(string cell_barcodes, string xlb_barcode, string ppid_barcode, string work_order, int cell_type, string bind_date, string user, string lervel)
        {
            // cell_barcodes stays one comma-joined string, e.g. "C1,C2,C3" for three cells, and is
            // not split here. cell_type is the only integer argument.
            return DataAbstr.GetInstance().SetCellBindXlb(cell_barcodes, xlb_barcode, ppid_barcode, work_order, cell_type, bind_date, user, lervel);
        }

        /// <summary>
        /// 限流板上載
        /// </summary>
        /// <param name="cell_barcodes">CELL条码,多个用','隔开</param>
        /// <param name="xlb_barcode">限流板条码</param>
        /// <param name="ppid_barcode">PPID码</param>
        /// <param name="work_order">CELL工单</param>
        /// <param name="cell_type">CELL 类型</param>
        /// <param name="bind_date">上载时间</param>
        /// <param name="user">操作人</param>
        /// <param name="lervel">等级</param>
        /// <param name="resource_id">资源组</param>
        /// <param name="opeation_id">工序</param>
        /// <returns></returns>
        [DispId(24)]
        public string SetCellBindXlb(string cell_barcodes, string xlb_barcode, string ppid_barcode, string work_order, int cell_type, string bind_date, string user, string lervel, string resource_id, string opeation_id)
        {
            // This extends DispId 23 with resource_id and opeation_id appended last, in that
            // order.
            return DataAbstr.GetInstance().SetCellBindXlb(cell_barcodes, xlb_barcode, ppid_barcode, work_order, cell_type, bind_date, user, lervel, resource_id, opeation_id);
        }

        /// <summary>
        /// 获取OCV数据
        /// </summary>
        /// <param name="Basket">Basket条码</param>
        /// <returns></returns>
        [DispId(25)]
        public string GetBasket(string Basket)
        {
            // The basket barcode is passed on unchanged.
            return DataAbstr.GetInstance().GetBasket(Basket);
        }

        /// <summary>
        /// 保存OCV数据
        /// </summary>
        /// <param name="box_barcode">装SC码的条码</param>
        /// <param name="cell_barcode">CELL条码</param>
        /// <param name="box_type">盛装方式</param>
        /// <param name="type">Fill or Empty</param>
        /// <param name="jsonData">数据详情</param>
        /// <param name="old_box_barcode">旧盛装方式条码</param>
        /// <returns></returns>
        [DispId(26)]
        public string SetBasket(string box_barcode, string cell_barcode, int box_type, int type, string jsonData, string old_box_barcode)
        {
            // box_type and type are integers forwarded unchanged. Their allowed values are not
            // checked at this layer.
            return DataAbstr.GetInstance().SetBasket(box_barcode, cell_barcode, box_type, type, jsonData, old_box_barcode);
        }

        /// <summary>
        /// 设置工序数据采集（FR数据）
        /// </summary>
        /// <param name="sfc">CELL条码</param>
        /// <param name="jsonData">采集数据</param>
        /// <returns></returns>
        [DispId(27)]
        public string SetFRData(string sfc, string jsonData)
        {
            // jsonData is raw text and is not parsed here.
            return DataAbstr.GetInstance().SetFRData(sfc, jsonData);
        }

        /// <summary>
        /// 设置OCV数据
        /// </summary>
        /// <param name="sfc">CELL条码</param>
        /// <param name="type">类型</param>
        /// <param name="jsonData">采集数据</param>
        /// <returns></returns>
        [DispId(28)]
        public string SetOcvData(string sfc, int type, string jsonData)
        {
            // type is an int here, while GetOcvKValue takes its type as a string.
            return DataAbstr.GetInstance().SetOcvData(sfc, type, jsonData);
        }

        /// <summary>
        /// 获取Pack码信息
        /// schedule_quantity:包含NG条数，不再计算；
        /// completion_quantity:包含NG条数，不再计算；
        /// </summary>
        /// <param name="sfc_no">Pack条码</param>
        /// <returns></returns>
        [DispId(29)]
        public string GetPack(string sfc_no)
        {
            // Per the summary, the quantities in the result already include NG counts, so callers
            // should not add NG counts again.
            return DataAbstr.GetInstance().GetPack(sfc_no);
        }

        /// <summary>
        /// 获取电池模组的工艺路线
        /// </summary>
        /// <param name="work_order">工单号</param>
        /// <returns></returns>
        [DispId(30)]
        public string GetPackTechnologies(string work_order)
        {
            // The work order is forwarded unchanged.
            return DataAbstr.GetInstance().GetPackTechnologies(work_order);
        }
    }
}
