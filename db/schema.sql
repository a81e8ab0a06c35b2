-- StoreLogic database: the tables, views and procedures the classes use, only the columns they name.
-- Plain SQL Server DDL; batches are separated by GO lines.

-- 表编号（BaseOp.GetTableId）
CREATE TABLE Sys_TableId (table_name varchar(128) NOT NULL PRIMARY KEY, max_id bigint NOT NULL)
-- 系统参数（BaseOp.GetSysparaValue）
CREATE TABLE Sys_Para (para_name varchar(50) NOT NULL PRIMARY KEY, para_value varchar(200))

-- 组织、部门、用户
CREATE TABLE tb_Comp (comp_id bigint NOT NULL PRIMARY KEY, comp_code varchar(20), comp_name varchar(100))
CREATE TABLE tb_dept (dept_id varchar(50) NOT NULL PRIMARY KEY, dept_code varchar(20), dept_name varchar(100))
CREATE TABLE Tb_Muserinfo (u_code varchar(50) NOT NULL PRIMARY KEY, u_name varchar(50), tid bigint)

-- 移库单
CREATE TABLE Tb_Whs_StoMove_M (
    whsmove_M_ID bigint NOT NULL PRIMARY KEY, billno varchar(50), credate datetime, Remark varchar(200),
    c1 varchar(100), c2 varchar(100), c3 varchar(100), c4 varchar(100), c5 varchar(100), c6 varchar(100), c7 varchar(100),
    c8 varchar(100), c9 varchar(100), c10 varchar(100), c11 varchar(100), c12 varchar(100), c13 varchar(100), c14 varchar(100),
    c15 varchar(100), c16 varchar(100), c17 varchar(100), c18 varchar(100), c19 varchar(100), c20 varchar(100),
    approve varchar(1), orgid bigint, dept varchar(50), deptid bigint, createid bigint, creater varchar(50), createtime datetime,
    modifyid bigint, modifier varchar(50), modifytime datetime, receiver varchar(50), deadline datetime, wh_code varchar(20))
CREATE TABLE Tb_Whs_StoMove_D (
    whsmove_D_ID bigint NOT NULL PRIMARY KEY, whsmove_M_ID bigint, trackid bigint, tid bigint, mattype varchar(20), channel varchar(20),
    ctype varchar(20), cid bigint, stockid bigint, barcodeid bigint, workno varchar(50), guigecode varchar(50), batchid varchar(50),
    bakbatchid varchar(50), batchdate datetime, matstatus varchar(20), locationid bigint, stootype varchar(10), unitid bigint,
    wunitid bigint, salevol decimal(18,4), netweight decimal(18,4), grossweight decimal(18,4), volume decimal(18,4),
    allnum decimal(18,4), trialnum decimal(18,4), usnum decimal(18,4), unusenum decimal(18,4), shelflife int, expireday datetime,
    readyenddate datetime, billqty decimal(18,4), txnummin decimal(18,4), txnummax decimal(18,4), owner bigint, dept varchar(50),
    createid bigint, createtime datetime, modifyid bigint, modifytime datetime, currencyid varchar(20), contractid bigint,
    scompid bigint, tdept varchar(50), dstoid bigint, dest_pcid bigint, tcompid bigint, createdate datetime, stockvol decimal(18,4),
    usestockvol decimal(18,4), stocknetweight decimal(18,4), packid bigint, pcount decimal(18,4), usestocknetweight decimal(18,4),
    realqty decimal(18,4), stockandtray decimal(18,4), usestockandtray decimal(18,4), wh_code varchar(20), client varchar(50),
    fromSite varchar(50), gesture varchar(50))

-- 出库计划（计划模块维护）
CREATE TABLE View_OutPlan (
    tid bigint NOT NULL PRIMARY KEY, entyid bigint, billno varchar(50), comp varchar(100), billstate varchar(20), rectype varchar(20),
    creater varchar(50), createdate datetime, workno varchar(50), warename varchar(100), orderno varchar(50), stockcode varchar(50),
    stockname varchar(100), barcode varchar(50), speccode varchar(50), pack_tid bigint, packcode varchar(50), packname varchar(100),
    batch varchar(50), batbak varchar(50), produced_date datetime, matstatus varchar(20), unitid bigint, unitname varchar(20),
    plan_totalpack decimal(18,4), WHID bigint, Wh_Code varchar(20), Whs_Name varchar(100), Whs_Type varchar(20), owner bigint,
    owncode varchar(50), ownname varchar(100), dept varchar(50), dept_name varchar(100), bagep5 varchar(50), peiba varchar(50))

-- 库存
CREATE TABLE StorageData (stotid bigint NOT NULL PRIMARY KEY, trackid bigint, gwbatcode varchar(50), stockvol decimal(18,4), stocknetweight decimal(18,4), matid bigint,
    lockcause varchar(50), lockreason int, batch varchar(50), batbak varchar(50), bdate datetime, MatStatus varchar(20), whsid bigint, size varchar(50),
    realqty decimal(18,4), channelid bigint, swhsid bigint, locationid bigint, shelflife int, expireday datetime, ownid bigint, currencyid varchar(20),
    dept varchar(50), deptid bigint, scompid bigint, tcompid bigint, stockdate datetime, contractid bigint, ttype bigint, tid bigint, tbillid bigint,
    tbillno varchar(50), tbilltable varchar(50), worknotn varchar(50), storagetime datetime, commt varchar(200), createid bigint, moditime datetime,
    userid bigint, ts varchar(50), ss varchar(50), codeid bigint, GoodsMoreStorageSw int, Stock_type_tid bigint)
-- 历史库存（导出时的库存）
CREATE TABLE History_Storage (stotid bigint NOT NULL PRIMARY KEY, trackid bigint, gwbatcode varchar(50), stockvol decimal(18,4), stocknetweight decimal(18,4), matid bigint,
    lockcause varchar(50), lockreason int, batch varchar(50), batbak varchar(50), bdate datetime, MatStatus varchar(20), whsid bigint, size varchar(50),
    realqty decimal(18,4), channelid bigint, swhsid bigint, locationid bigint, shelflife int, expireday datetime, ownid bigint, currencyid varchar(20),
    dept varchar(50), deptid bigint, scompid bigint, tcompid bigint, stockdate datetime, contractid bigint, ttype bigint, tid bigint, tbillid bigint,
    tbillno varchar(50), tbilltable varchar(50), worknotn varchar(50), storagetime datetime, commt varchar(200), createid bigint, moditime datetime,
    userid bigint, ts varchar(50), ss varchar(50), codeid bigint, GoodsMoreStorageSw int, Stock_type_tid bigint, storetime datetime, exporttime datetime)
-- 库存单据
CREATE TABLE Tb_Whs_Storage (Tid bigint NOT NULL PRIMARY KEY, StockVol decimal(18,4), StockNetWeight decimal(18,4), RealQty decimal(18,4), MatStatus varchar(20),
    Whsid bigint, Channelid bigint, locationid bigint, ownid bigint, currencyid varchar(20), Dept varchar(50), Deptid bigint, scompid bigint,
    contractid bigint, CreateID bigint, TType bigint, TBillTable varchar(50), GoodsMoreStorageSw int, Stock_type_tid bigint)
-- 代码表
CREATE TABLE Tb_CodeSinge (tid varchar(20) NOT NULL PRIMARY KEY, Code varchar(50), Name varchar(100), whs_class varchar(50), assemblycode varchar(20),
    cust_code varchar(50), cust_name varchar(100))
CREATE TABLE Tb_SysDict (TypeCode varchar(20), Code varchar(20), Name varchar(100), MnemonCode varchar(20))
CREATE TABLE Tb_Whs_Info (tid bigint NOT NULL PRIMARY KEY, whs_Code varchar(20), whs_Name varchar(100))
CREATE TABLE Tb_CodeBoth (tid bigint NOT NULL PRIMARY KEY, bothtable bigint, both_Code_Name varchar(50), both_Text_Name varchar(100), Code varchar(50), Name varchar(100))
CREATE TABLE Tb_Whs_Cargo_Allo (tid bigint NOT NULL PRIMARY KEY, whs_caname varchar(50))
CREATE TABLE Tb_Ddl_Type (Tid bigint NOT NULL PRIMARY KEY, TypeCode varchar(20), TypeName varchar(50))
-- 库存权限、合计列设置
CREATE TABLE Tb_Whs_CS (WHS_Tid bigint, whs_csType varchar(1), whs_csUserOrRole varchar(1), whs_csUserOrRoleID varchar(20))
CREATE TABLE Tb_stocktype_CS (Stock_type_tid bigint, Stock_type_csUserOrRole varchar(1), Stock_type_csUserOrRoleID varchar(20))
CREATE TABLE _tb_HZ (HZ_Type1 int, HZ_Type2 bigint, HZ_ColCode varchar(100), Sortid int)
-- 费用（OparateFee）
CREATE TABLE cs_feelist (feeid varchar(20), feename varchar(50), orgid bigint, csid bigint, feetype varchar(10), mdy_by varchar(50), mdy_dt datetime,
    addrate_id varchar(20), othshow varchar(20))
CREATE TABLE store_fee (sfeeid bigint NOT NULL PRIMARY KEY, feeid varchar(20), deleteflag int, feetype varchar(10), start_dt decimal(18,0), end_dt varchar(20),
    lst_dt decimal(18,0), fee_amt decimal(18,2), fee_no_paid_amt decimal(18,2), fee_actual_amt decimal(18,2), opby varchar(20), opdate varchar(50),
    mdy_by varchar(50), mdy_dt datetime, storeid bigint, min_amt varchar(20), lst_amt decimal(18,2), lst_unit varchar(20), paid_amt decimal(18,2),
    status varchar(10), shouldpaydate varchar(20), shouldpaydate2 varchar(20), pay_period varchar(20), billseq int, orgid bigint, ZkZkkece varchar(20),
    ZkMoney decimal(18,2), by_check_value varchar(10), by_check_value2 varchar(10), is_export varchar(10), syncronizedate varchar(20))
CREATE TABLE W_storeCurrent (StoreID bigint NOT NULL PRIMARY KEY, pro_storestatus varchar(10))

-- 入库单表头（OparateInStore）
CREATE TABLE WMS_St_StoreDetail (
    F_StoreID bigint NOT NULL PRIMARY KEY, f_orgid int, f_csid bigint, f_shipperid varchar(50), f_consigneeid varchar(50), f_whsid bigint,
    f_forwarderid varchar(50), f_currency varchar(20), f_F1 varchar(50), f_F2 varchar(50), f_F3 varchar(50), f_F4 varchar(50), f_F5 varchar(50),
    f_F6 varchar(50), f_F7 varchar(50), f_F8 varchar(50), f_F9 varchar(50), f_F10 varchar(50), f_F11 varchar(50), f_F12 varchar(50),
    f_F13 varchar(50), f_F14 varchar(50), f_F15 varchar(50), f_F16 varchar(50), f_F17 varchar(50), f_F18 varchar(50), f_F19 varchar(50),
    f_F20 varchar(50), f_ToWhs bigint, f_type varchar(10), f_Approve_1 varchar(20), f_Approve_2 varchar(20), f_Approve_3 varchar(20),
    f_Approve_4 varchar(20), f_Approve_5 varchar(20), f_Operator varchar(50), f_Operator_1 varchar(50), f_Operator_2 varchar(50),
    f_Operator_3 varchar(50), f_Operator_4 varchar(50), f_Operator_5 varchar(50), F_retnoteid varchar(20), f_Affirm int, f_loaddate datetime,
    f_saccount int, f_aaccount int, F_No5068 varchar(50), F_N4008 int, F_No5080 varchar(50), F_No5090 int, F_No5100 int, F_No4902 int,
    f_userid bigint, f_DeptID bigint, f_creator varchar(50), f_dept varchar(50), F_No4992 varchar(50), F_No4998 varchar(50),
    F_No4954 varchar(50), F_No5040 varchar(50), F_No5048 varchar(20), F_StatusID varchar(20), F_lock int, f_define10 varchar(50),
    f_defineid10 varchar(50), F_FollowNo varchar(50), F_STYPE varchar(20), F_REMARK varchar(200), F_No5034 varchar(50),
    F_NO2436 varchar(50), F_NO3164 varchar(50), F_NO3050 varchar(20))
-- 入库单明细
CREATE TABLE WMS_St_StoreDetailv2 (
    F_DetailID bigint NOT NULL PRIMARY KEY, F_StoreID bigint, f_lotid int, f_goodsid varchar(50), f_manuid varchar(50), f_Pallettype varchar(20),
    f_Calculateqty decimal(18,4), f_Pallettypeqty int, f_qty decimal(18,4), f_net decimal(18,4), f_gross decimal(18,4), f_tare decimal(18,4),
    f_weight decimal(18,4), f_volume decimal(18,4), f_F1 varchar(50), f_F4 varchar(50), f_toareaid bigint,
    f_ct int, f_VastID bigint, f_remark varchar(200), F_itmp int, f_csid bigint, F_FeeCalc decimal(18,4), F_No5028 varchar(50),
    F_No5030 varchar(50), F_No5032 varchar(50), F_No5066 int, f_type varchar(10), F_OrderID bigint, F_PDID bigint, F_TrackNO bigint,
    F_TrackID bigint, F_TrackN0 decimal(18,4), F_ChargeAbleWeight decimal(18,4), F_Feeqty decimal(18,4), f_customerid varchar(50),
    f_operator_1 varchar(50), f_userid varchar(50), f_approve_1 varchar(20), F_No5068 varchar(50), F_No5080 varchar(50), f_Whsid varchar(50),
    f_onlinefrom datetime, f_onlineto datetime, F_PDStatus varchar(20), F_ZDYNAME varchar(50), F_ZDYDEF10 varchar(50),
    F_LOTNO varchar(50), F_PCOUNTER int, F_TMP varchar(50), F_No4998 varchar(50))
-- 作业费用
CREATE TABLE Fee_Operation (
    F_LotID bigint IDENTITY(1,1) NOT NULL PRIMARY KEY, F_StoreID bigint, F_BillType varchar(10), F_OPID int, F_level int, f_orgid int, F_Csid int,
    F_DetailID bigint, F_Qty int, F_Amount varchar(20))
-- 盘点单（理货单）
CREATE TABLE WM_PD (
    F_PDID bigint NOT NULL PRIMARY KEY, f_orgid int, F_FollowNo varchar(50), f_customerid varchar(50), f_Whsid varchar(50), f_creator varchar(50),
    f_userid varchar(50), f_qty decimal(18,4), f_net decimal(18,4), f_weight decimal(18,4), f_F2 varchar(50), F_TrackNO bigint, F_TrackID bigint,
    f_approve_1 varchar(20), f_F3 varchar(50), f_F4 varchar(50), F_No5068 varchar(50), F_No5080 varchar(50), f_volume decimal(18,4),
    f_tare decimal(18,4), F_No5029 varchar(50), F_No5031 varchar(50), F_No5033 varchar(50), f_type varchar(10), F_VASTID bigint,
    F_TrackN0 bigint, f_outstore varchar(10), F_Orderid bigint, F_CSID bigint, F_OPERATORID bigint, F_CONFIRMDATE datetime)
CREATE TABLE WM_PD_D (KeyID bigint NOT NULL PRIMARY KEY, F_PDID bigint, f_goodsid varchar(50), f_qty decimal(18,4))
-- 在途、库存、库位
CREATE TABLE WM_InTransit (F_StoreID bigint, f_trackid bigint, f_totalqty decimal(18,4))
CREATE TABLE WM_Stock (f_trackid bigint NOT NULL PRIMARY KEY, qty decimal(18,4))
CREATE TABLE WM_Bin (F_WHSID bigint, f_binno varchar(50))
-- 客户、仓库、货物等代码
CREATE TABLE BS_Company (f_csid bigint NOT NULL PRIMARY KEY, f_csname varchar(100))
CREATE TABLE WM_Whs (f_whsid bigint NOT NULL PRIMARY KEY, f_whsname varchar(100), F_whsname1 varchar(100))
CREATE TABLE WMS_CardexST (f_billid bigint, F_TypeID bigint)
CREATE TABLE WMS_Card_Type (F_TypeID bigint NOT NULL PRIMARY KEY, f_brandname varchar(100))
CREATE TABLE CO_Operator (f_userid bigint, f_operatorid varchar(50), f_operatorname varchar(50), f_deptid bigint)
CREATE TABLE CO_Customer (f_userid bigint, F_ID varchar(50), F_NAME varchar(100), f_customid varchar(50))
CREATE TABLE CO_Dept (f_userid bigint, f_deptid bigint, f_deptname varchar(100))
CREATE TABLE DEF_Warehouse (F_WhsID bigint NOT NULL PRIMARY KEY, F_WhsGuid varchar(50))
CREATE TABLE DEF_Company (F_CsID bigint NOT NULL PRIMARY KEY, F_CSGUID varchar(50), F_csno varchar(50), F_csstatus int)
CREATE TABLE DEF_Goods_Info (F_GoodsID bigint NOT NULL PRIMARY KEY, F_GOODSNO varchar(50), F_F2 varchar(50), F_TYPEID bigint, F_UNITID bigint, F_UNITPRICE decimal(18,4))
CREATE TABLE GOODS_TYPE (F_TYPEID bigint NOT NULL PRIMARY KEY, F_TYPENAME varchar(50))
CREATE TABLE DEF_UNIT (F_UNITID bigint NOT NULL PRIMARY KEY, F_UNITNO varchar(20), F_UNITNAME varchar(50))
CREATE TABLE DEF_Manufacturer (F_MANUID bigint NOT NULL PRIMARY KEY, F_MANUNO varchar(20), F_MANUNAME varchar(100))
CREATE TABLE DEF_Pallet (F_PALLETTYPE varchar(20) NOT NULL PRIMARY KEY, F_PALLETNAME varchar(50), F_PALLETNAME2 varchar(50))
CREATE TABLE DEF_BilityCs (F_CSID bigint NOT NULL PRIMARY KEY, F_CSNO varchar(50), F_CSTYPE varchar(20))
CREATE TABLE DEF_ReferenceRela (F_CSID bigint NOT NULL PRIMARY KEY, F_CSNO varchar(50), F_CSTYPE varchar(20),
    F_PRICE decimal(18,4), F_PRICEU varchar(10), F_PRICE2 decimal(18,4), F_PRICEU2 varchar(10), F_PRICE3 decimal(18,4), F_PRICEU3 varchar(10),
    F_PRICE4 decimal(18,4), F_PRICEU4 varchar(10), F_PRICE5 decimal(18,4), F_PRICEU5 varchar(10), F_PRICE6 decimal(18,4), F_PRICEU6 varchar(10),
    F_PRICE7 decimal(18,4), F_PRICEU7 varchar(10), F_PRICE8 decimal(18,4), F_PRICEU8 varchar(10), F_PRICE9 decimal(18,4), F_PRICEU9 varchar(10),
    F_PRICE10 decimal(18,4), F_PRICEU10 varchar(10), F_PRICE11 decimal(18,4), F_PRICEU11 varchar(10), F_PRICE12 decimal(18,4), F_PRICEU12 varchar(10),
    F_PRICE13 decimal(18,4), F_PRICEU13 varchar(10), F_PRICE14 decimal(18,4), F_PRICEU14 varchar(10), F_PRICE15 decimal(18,4), F_PRICEU15 varchar(10),
    F_PRICE16 decimal(18,4), F_PRICEU16 varchar(10), F_PRICE17 decimal(18,4), F_PRICEU17 varchar(10), F_PRICE18 decimal(18,4), F_PRICEU18 varchar(10),
    F_PRICE19 decimal(18,4), F_PRICEU19 varchar(10), F_PRICE20 decimal(18,4), F_PRICEU20 varchar(10))
CREATE TABLE DEF_ReferenceRela_2 (F_CSID bigint NOT NULL PRIMARY KEY, F_REFERENCENO varchar(50))
CREATE TABLE DEF_ReferenceRela_3 (F_CSID bigint NOT NULL PRIMARY KEY, F_REFERENCENO varchar(50))
CREATE TABLE DEF_ReferenceRela_4 (F_csid bigint, F_OrgID int, F_Storage decimal(18,4))
CREATE TABLE BS_OriginInstockNt (F_DNID varchar(50) NOT NULL PRIMARY KEY, f_remark varchar(200))
CREATE TABLE BS_DestinationNt (F_DNID varchar(50) NOT NULL PRIMARY KEY, f_remark varchar(200))
-- 用户权限
CREATE TABLE BS_UserComRight (f_userid bigint, f_nodeid bigint)
CREATE TABLE BS_UserWarehouseRight (f_userid bigint, f_nodeid bigint)
CREATE TABLE BS_UserStoreType (f_userid bigint, F_StoreType varchar(20))

-- 出入仓单（OparateOutStore）
CREATE TABLE store (
    ORG_ID varchar(100), CREATE_ID varchar(100), CREATE_NAME varchar(100), CREATE_DEPT varchar(100), CREATE_DEPTID varchar(100),
    CREATE_USERID varchar(100), CREATE_TIME datetime, APPROVE int, PRV_ID varchar(100), PRV_TIME datetime,
    DEL_FLAG varchar(100), DEL_TIME datetime, STORE_ID bigint NOT NULL PRIMARY KEY, STORE_B varchar(100), WHS_ADDRESS varchar(100),
    WHS_NAME varchar(100), WHS_TYPE varchar(100), YS_ORDER_NO varchar(100), IN_TYPE varchar(100), LINK_NO varchar(100),
    CS varchar(100), CS_TYPE varchar(100), CS_CONTACT varchar(100), CS_NO varchar(100), CS_TEL varchar(100),
    CS_ADDRESS varchar(100), SHIP varchar(100), ARRIVAL_DESTINATION varchar(100), ARRIVAL_WAY varchar(100),
    ARRIVAL_WAYNO varchar(100), ARRIVAL_FLY_NO varchar(100), ARRIVAL_VESSEL varchar(100), ARRIVAL_VOYAGE varchar(100),
    ARRIVAL_TRAIN_NO varchar(100), ARRIVAL_TRAIN_CARRIAGE varchar(100), LIGHTER_TYPE varchar(100), ARRIVAL_SHIPNO varchar(100),
    LIGHTER_ID bigint, ORDER_NO varchar(100), IN_STORE_NO varchar(100), HS_NO varchar(100), HS_DANJIA varchar(100),
    FLY_WAY varchar(100), CARRIAGE_MODE varchar(100), SHIP_AGENT varchar(100), IN_SEALNO varchar(100), IN_PLACE varchar(100),
    EI_PLACE varchar(100), SH_CS varchar(100), SH_CS_NO varchar(100), SH_CS_TYPE varchar(100), SH_CS_CONTACT varchar(100),
    SH_CS_ADDRESS varchar(100), SH_CS_TEL varchar(100), SH_CLASS varchar(100), TRANS_ATTRIBUTE varchar(100), BONDED varchar(100),
    INCOME varchar(100), IS_PRODUCE varchar(100), SH_QTY decimal(18,4), SH_NET_WEIGHT decimal(18,4), SH_GROSS_WEIGHT decimal(18,4),
    SH_VOLUME decimal(18,4), SH_LONG decimal(18,4), SH_WIDTH decimal(18,4), SH_HIGH decimal(18,4), BEG_STORE_DATE datetime,
    TRUCK_NUMBER varchar(100), SH_TRAIN_NO varchar(100), SH_TRAIN_CARRIAGE varchar(100), SH_INVOICE varchar(100),
    SH_INVOICE_EXPLAIN varchar(100), SH_INVOICE_DESCP varchar(100), CO_CUSTOM varchar(100), CO_CUSTOM_NO varchar(100),
    CO_CUSTOM_TYPE varchar(100), CO_CUSTOM_ADDRESS varchar(100), CO_CUSTOM_CONTACT varchar(100), CO_CUSTOM_TEL varchar(100),
    VERIFY_STORE_DATE datetime, VERIFY_ORDER_NO varchar(100), VERIFY_QTY decimal(18,4), ACTUAL_QTY decimal(18,4),
    ABNORMAL_QTY decimal(18,4), END_STORE_DATE datetime, VERIFY_NO varchar(100), VERIFY_REQUEST varchar(100),
    VERIFY_USER varchar(100), VERIFY_USER_TEL varchar(100), VERIFY_DATE datetime, REMARK varchar(100), REMARK1 varchar(100),
    REMARK2 varchar(100), REMARK3 varchar(100), REMARK4 varchar(100), REMARK5 varchar(100), REMARK6 varchar(100),
    REMARK7 varchar(100), REMARK8 varchar(100), REMARK9 varchar(100), REMARK10 varchar(100), COMPLETE varchar(100),
    IN_VOLUME decimal(18,4), IN_WEIGHT decimal(18,4), IN_WEIGHTC decimal(18,4), ORDER_TYPE varchar(100), ORDER_ID varchar(100),
    CO_CUSTOMID varchar(100), IS_CHARGE varchar(100), MODIFY_TIME datetime, ARRIVAL_PORT varchar(100), ORIGIN_COUNTRY varchar(100),
    WORK_REQ varchar(100), PAY_BILL varchar(100), BOX_NO varchar(100), SHARE varchar(100), CONTRACT_NO varchar(100),
    GOVERN_PERMIT varchar(100), VOYAGE_NO varchar(100), KP varchar(100), FILE_NO varchar(100), REPORT_TYPE_HEADER varchar(100),
    TASK_NO varchar(100), MODIFY_ID varchar(100), MODIFY_NAME varchar(100), CUST_NO varchar(100), CZ_ADDRESS varchar(100),
    CZ_CONTACT varchar(100), CZ_ISGZ varchar(100), XSRBH varchar(100), XSRSH varchar(100), XSRMC varchar(100),
    TRAILER_NO varchar(100), BL_GRP varchar(100), GUARANTEE varchar(100), CS_ID bigint, WHS_CODE varchar(20), q varchar(50), p_box decimal(18,4), sh_cs_name varchar(100),
    tran_indirect varchar(50), burden_plase varchar(100), factory_no varchar(50), mark_no varchar(100), begging int, FEE_REFERED varchar(1),
    fee_uname varchar(50), beg_type varchar(20), ys_carryno varchar(50), ys_cs varchar(100), in_traffic_no varchar(50), shiptime varchar(20))
CREATE TABLE storedetail (
    STORE_ID bigint, ORDER_NO varchar(100), ORDERS_NO varchar(100), PRE_ID bigint, YS_GOODSNO varchar(100),
    GOODSNO varchar(100), CARGO_DESCRIPTION varchar(100), CUR_CODE varchar(100), PACK_KIND decimal(18,4), IN_QTY decimal(18,4),
    IN_NET_WEIGHT decimal(18,4), IN_GROSS_WEIGHT decimal(18,4), IN_VOLUME decimal(18,4), IN_LONG decimal(18,4),
    IN_WIDTH decimal(18,4), IN_HIGH decimal(18,4), IN_UNIT_RATE decimal(18,4), IN_VOLUME_RATE decimal(18,4),
    IN_UNIT_WEIGHT decimal(18,4), VERIFY_QTY decimal(18,4), ACTUAL_QTY decimal(18,4), VERIFY_NET_WEIGHT decimal(18,4),
    VERIFY_GROSS_WEIGHT decimal(18,4), VERIFY_VOLUME decimal(18,4), WHS_PLACE varchar(100), WHS_PLACE_ID bigint,
    WHS_LAYER varchar(100), WHS_LAYER_ID bigint, WHS_ROOM varchar(100), WHS_ROOM_ID bigint, WHS_CELL varchar(100),
    WHS_CELL_ID bigint, ITEM_SEQNO bigint, GOODS_CATEGORY bigint, COM_REMARK varchar(100), MARK_NO varchar(100),
    LOT_NO varchar(100), WORK_REQ varchar(100), P_BOX decimal(18,4), UNIT varchar(100), PRODUCT_RECORD varchar(100),
    MODIFY_TIME varchar(100), ISCREATEQR varchar(100), ISPRINTLABLE varchar(100), CM_CODE varchar(100), INVOICENOS varchar(100),
    JY_REQ varchar(100), TRACK_ID varchar(100), GOODSNO_DESCP varchar(100), JY_REQ_DESCP varchar(100), UNBINDQTY decimal(18,4),
    PRO_CODE varchar(100), SUP_NO varchar(100), STORAGE_CONTRACT_DETAIL_ID bigint, STORE_DETAIL_ID bigint, ORG_ID bigint, pre_type varchar(10), PAY_RULE_ID varchar(20), commodity_descp varchar(200), spec varchar(100),
    WHS_LONG decimal(18,4), WHS_WIDTH decimal(18,4), WHS_HIGH decimal(18,4), remark7 varchar(100), remark2 varchar(100), pallet_no varchar(50),
    PALLET_ID bigint, ALL_QTY decimal(18,4), ALL_WEIGHT decimal(18,4), ALL_VOLUME decimal(18,4), CHECK_QTY decimal(18,4), REMARK varchar(200),
    S_NO varchar(50), YS_DECLARE_NO varchar(50), PASS_NO varchar(50), ENTRUST_CODE varchar(50))
CREATE TABLE fee_d (
    FeeDSheetID varchar(100), FeeCode varchar(100), STORE_ID bigint, CURR varchar(100), RATE decimal(18,4), AMT decimal(18,4),
    MOU varchar(100), OT decimal(18,4), QTY decimal(18,4), PAY_RULE_ID bigint NOT NULL PRIMARY KEY, ACC_NO varchar(100),
    REMARK varchar(100), REMARK1 varchar(100), CREATE_ID varchar(100), CREATE_NAME varchar(100), CREATE_DEPT varchar(100),
    CREATE_DEPTID varchar(100), CREATE_USERID varchar(100), CREATE_TIME datetime, MODIFY_ID varchar(100), MODIFY_NAME varchar(100),
    MODIFY_TIME datetime, APPROVE varchar(100), PRV_ID varchar(100), PRV_TIME datetime, DEL_FLAG varchar(100), DEL_TIME datetime,
    INVOICENO varchar(100), Class varchar(100), ORG_ID varchar(100))
CREATE TABLE operateinstore (store_id bigint)
CREATE TABLE operateoutstore (store_ID bigint, status int)
CREATE TABLE tr_test_rule (store_id bigint)
CREATE TABLE destination_BL (storeb_id bigint)
-- 库存跟踪（库位上的数量）
CREATE TABLE battrack_whscell_rl (track_id bigint NOT NULL PRIMARY KEY, org_id int, c_qty decimal(18,4))
CREATE TABLE store_App_d (pre_id bigint, qty decimal(18,4))
-- 司机提货提示
CREATE TABLE tc_drivertipsrl (TIPS_NO varchar(50), cs_id bigint, DEL_FLAG int, TIPS varchar(200))
CREATE TABLE tc_trackdrivertipsrl (TIPS_NO varchar(50), PALLET_NO varchar(50), DEL_FLAG int)
-- 出入仓单的权限、商品、库位等
CREATE TABLE SYS_USER_CS (USER_ID bigint, ORG_ID bigint, CS_ID bigint, DEL_FLAG varchar(1))
CREATE TABLE SYS_USER_WHS (USER_ID bigint, ORG_ID bigint, WHS_CODE varchar(20), DEL_FLAG varchar(1))
CREATE TABLE SYS_USER_STORETYPE (USER_ID bigint, ORG_ID bigint, WHS_TYPE varchar(10), STORE_TYPE varchar(20), DEL_FLAG varchar(1))
CREATE TABLE DELIVERYSHEET (STORE_DETAIL_ID bigint NOT NULL PRIMARY KEY, ORG_ID bigint, STORE_ID bigint, CM_CODE varchar(50), GOODSNO varchar(50), DEL_FLAG varchar(1), MASTER_ID bigint)
CREATE TABLE R_COMMODITY_CM (ORG_ID bigint, CM_CODE varchar(50), C_NAME varchar(100), DEL_FLAG varchar(1))
CREATE TABLE r_commodity_info (ORG_ID bigint, COMMODITY_NO varchar(50), PC_ID bigint, c_name varchar(100), DEL_FLAG varchar(1))
CREATE TABLE P_COMMODITY_CATEGORY (PC_ID bigint NOT NULL PRIMARY KEY, p_id bigint, ORG_ID bigint, NAME varchar(100))
CREATE TABLE bas_warehouse (whs_id bigint NOT NULL PRIMARY KEY, whs_code varchar(20), cs_id bigint)
CREATE TABLE bas_whs_cell_rl (whs_cell_id bigint NOT NULL PRIMARY KEY, whs_id bigint, org_id bigint, used_flag varchar(1), cell_no varchar(20),
    room_no varchar(20), layer_no varchar(20), p_width decimal(18,4), p_height decimal(18,4), p_long decimal(18,4))
CREATE TABLE s_storedetail (pre_id bigint NOT NULL PRIMARY KEY, store_id bigint, store_b varchar(50), ORG_ID bigint, track_id bigint, qty decimal(18,4), ACCOUNTS_ID bigint,
    YS_GOODSNO varchar(50), PACK_KIND decimal(18,4), COMMODITY_DESCP varchar(200), CONSIGNOR varchar(100), TRUCK_NO varchar(50),
    STORE_DESCP varchar(50), IN_UNIT_RATE decimal(18,4), IN_VOLUME_RATE decimal(18,4), MARK_NO varchar(100))
CREATE TABLE STOREACCOUNTS (ACCOUNTS_ID bigint NOT NULL PRIMARY KEY, ORG_ID bigint, ORDER_DATE datetime, order_no varchar(50))
CREATE TABLE r_battrack_storage (track_id bigint NOT NULL PRIMARY KEY, pre_type int, whs_name varchar(50), c_cell_no varchar(20), c_lot_no varchar(50))
CREATE TABLE battrack_storage (track_id bigint NOT NULL PRIMARY KEY)
CREATE TABLE storage (store_id bigint, source_sn varchar(50))
CREATE TABLE sd_pallet (pallet_id bigint NOT NULL PRIMARY KEY, store_id bigint, pallet_no varchar(50))
CREATE TABLE fee_stockage (STORE_ID bigint NOT NULL PRIMARY KEY, FeeDSheetID bigint, org_id bigint, p_id bigint, s_id bigint, T_ID bigint,
    VOLUME decimal(18,4), WEIGHT decimal(18,4))
CREATE TABLE partner (cs_id bigint NOT NULL PRIMARY KEY, cs_no varchar(50), cs varchar(100))
CREATE TABLE partnercescension (dept_id bigint, PARA_NAME1 varchar(100))
CREATE TABLE BASECOLLECT (c_no varchar(20), c_name varchar(50))
CREATE TABLE ldep_sheetrl (store_id bigint, sheet_no varchar(20), sheet_content varchar(100))
CREATE TABLE P_PALLET (PALLET_ID bigint NOT NULL PRIMARY KEY, PALLET_SHOW_NO varchar(50))
-- 冻结、解冻单（OparateStorageFreeze）：解冻行的 freezedid 指向它解冻的冻结行
CREATE TABLE Whsfreeze_M (Whsfreeze_MID bigint NOT NULL PRIMARY KEY, billno varchar(50), stype varchar(10), state varchar(1), orgid bigint, dept varchar(50),
    deptid bigint, receiver varchar(50), creater varchar(50), createid bigint, remark varchar(200), credate datetime, wh_Code varchar(20))
CREATE TABLE Whsfreeze_D (Whsfreeze_Did bigint NOT NULL PRIMARY KEY, Whsfreeze_MID bigint, storageid bigint, stockid bigint, freezedid bigint, state varchar(1),
    materialid bigint, batchno varchar(50), warehouseid bigint, location bigint, ownerid bigint, stockqty decimal(18,4), trackno bigint,
    matstate varchar(20), batchdate datetime, shelflifedays int, freezeqty decimal(18,4))
-- 库存盘点单（OparateStorageCheck）
CREATE TABLE WHSCHECK_M (WhsCheck_MID bigint NOT NULL PRIMARY KEY, Bill_No varchar(50), Status varchar(10), Approved_Date datetime, Org_ID bigint,
    Dept_ID varchar(50), DeptId bigint, Posted_By varchar(50), Posted_Name varchar(50), Posted_ID bigint, Check_Mode varchar(20), Posted_Date datetime, WH_ID bigint)
CREATE TABLE WHSCHECK_D (WhsCheck_DID bigint NOT NULL PRIMARY KEY, WhsCheck_MID bigint, STOCK_ID bigint, Material_ID bigint, Original_ID bigint,
    Batch_Number varchar(50), Storage bigint, STOCK_BillType varchar(20), STOCK_regiment decimal(18,4), STOCK_Defective decimal(18,4), Status varchar(10),
    STOCK_Default decimal(18,4), STOCK_Waste decimal(18,4), Location_ID bigint, LOT_NUMBER varchar(50), STOCK_Num decimal(18,4), QC_ID bigint, IO_Flag varchar(10))
CREATE TABLE STOREMATE_STOCK (STOCK_ID bigint NOT NULL PRIMARY KEY, STOCK_Material bigint, BATCH_NUMBER varchar(50), OPER_CENTER bigint,
    STOCK_BillType varchar(20), STOCK_regiment decimal(18,4), STOCK_Defective decimal(18,4), STOCK_Default decimal(18,4), STOCK_Waste decimal(18,4),
    Location_ID bigint, LOT_NUMBER varchar(50), STOCK_Num decimal(18,4), QC_ID bigint, IO_Flag varchar(10), STOCK_IAOqty decimal(18,4),
    STOCK_IAOReg decimal(18,4), STOCK_IOqty decimal(18,4), STOCK_IOReg decimal(18,4), Line_number int, Work_ID bigint, WorkIO_ID bigint, Bill_ID bigint,
    stock_csid bigint, STOCK_BATCH bigint, STOCK_Time datetime)
CREATE TABLE Mmd_Materiel (ID bigint NOT NULL PRIMARY KEY, Name varchar(100), Specs varchar(100), measure_unit varchar(20), safecount decimal(18,4))
CREATE TABLE STD_GEO (Geo_ID bigint NOT NULL PRIMARY KEY, Geo_HopeCode varchar(50))
-- 统计（OparateStoreStat）：箱型、批次、客户、批次作业、期初结存、用户权限
CREATE TABLE BOX (box_id varchar(20) NOT NULL PRIMARY KEY, specs varchar(50), storage_mode varchar(50))
CREATE TABLE STOREMATE_BATCH (BATCH_ID bigint NOT NULL PRIMARY KEY, batch_number varchar(50))
CREATE TABLE std_cs (csid bigint NOT NULL PRIMARY KEY, CS_Id bigint, csno varchar(50), cs varchar(100), CsName varchar(100))
CREATE TABLE StoreMate_Batch_Work_Item (Material_ID bigint, Batch_Number varchar(50), Status int, Num decimal(18,4))
CREATE TABLE STD_BALANCE (SB_MID bigint NOT NULL PRIMARY KEY, Cs_Id bigint, Material_ID bigint, StdBalance_Method varchar(20))
CREATE TABLE StdBalance_Detail (SB_DID bigint NOT NULL PRIMARY KEY, SB_MID bigint, Box_Type varchar(20), BATCH_NUMBER varchar(50), IQOHQty decimal(18,4), BoxNum decimal(18,4))
CREATE TABLE USER_CS (User_ID bigint, Ref_OID bigint, Status int)
CREATE TABLE USER_WH (User_ID bigint, Ref_OID bigint, Status int)
CREATE TABLE USER_BILLTYPE (User_ID bigint, Ref_OID varchar(20), Status int)
-- 每日库存费用：按客户和期间记下的库存数量
CREATE TABLE Day_StorageFee (CsNo varchar(50), BgDate varchar(20), EdDate varchar(20), Org_ID bigint, Posted_Name varchar(50), Posted_ID bigint, Num decimal(18,4))
GO
CREATE VIEW WMS_St_StoreDetail_View AS
SELECT a.*, c.f_csname, w.f_whsname FROM WMS_St_StoreDetail a LEFT JOIN BS_Company c ON a.f_csid = c.f_csid LEFT JOIN WM_Whs w ON a.f_whsid = w.f_whsid
GO
CREATE VIEW VM_WMS_St_StoreDetail_View AS
SELECT d.*, g.F_GOODSNO, u.F_UNITNAME FROM WMS_St_StoreDetailv2 d LEFT JOIN DEF_Goods_Info g ON g.F_GoodsID = d.f_goodsid LEFT JOIN DEF_UNIT u ON u.F_UNITID = g.F_UNITID
GO
CREATE VIEW f_wmstock AS
SELECT a.F_StoreID AS f_storeid, a.f_F1, a.f_loaddate, c.f_csname, d.F_DetailID, d.f_goodsid, d.f_qty, d.f_net, d.f_weight, d.f_volume
FROM WMS_St_StoreDetail a INNER JOIN WMS_St_StoreDetailv2 d ON d.F_StoreID = a.F_StoreID LEFT JOIN BS_Company c ON c.f_csid = a.f_csid
GO
-- 入库作业单：@F_Type 作业类型，@F_StoreID 入库单
CREATE PROCEDURE WS_InStoreWorksheet @F_Type int, @F_StoreID bigint AS
SELECT @F_Type AS F_Type, a.F_StoreID, a.f_F1, c.f_csname, w.f_whsname FROM WMS_St_StoreDetail a LEFT JOIN BS_Company c ON a.f_csid = c.f_csid LEFT JOIN WM_Whs w ON a.f_whsid = w.f_whsid WHERE a.F_StoreID = @F_StoreID
SELECT d.F_DetailID, d.f_goodsid, d.f_qty, d.f_weight, d.f_volume FROM WMS_St_StoreDetailv2 d WHERE d.F_StoreID = @F_StoreID ORDER BY d.F_DetailID
GO
-- 上架作业单
CREATE PROCEDURE WS_OutWMStockWorksheet @F_StoreID bigint AS
SELECT d.F_DetailID, d.f_goodsid, d.f_qty, d.F_TrackID, d.f_toareaid FROM WMS_St_StoreDetailv2 d WHERE d.F_StoreID = @F_StoreID ORDER BY d.F_DetailID
GO
-- 货主编码：按类型和密钥给出的编码，这里就是代码本身
CREATE FUNCTION GetCheckSum(@type varchar(20), @key varchar(200), @value varchar(50)) RETURNS varchar(50) AS
BEGIN RETURN @value END
GO
-- 盘差明细的来源单号
CREATE FUNCTION pd_source(@pre_id bigint) RETURNS varchar(50) AS
BEGIN RETURN (SELECT s.STORE_B FROM s_storedetail d JOIN store s ON s.STORE_ID = d.store_id WHERE d.pre_id = @pre_id) END
GO
-- 出仓单打印：表头、明细
CREATE PROCEDURE ShippingBillSql_Print @sv_id bigint AS
SELECT * FROM store WHERE STORE_ID = @sv_id
SELECT * FROM storedetail WHERE STORE_ID = @sv_id ORDER BY PRE_ID
GO
-- 拆单打印：表头、托盘
CREATE PROCEDURE ShippingBillSqlSplit_Print @sv_id bigint AS
SELECT * FROM store WHERE STORE_ID = @sv_id
SELECT * FROM sd_pallet WHERE store_id = @sv_id ORDER BY pallet_id
GO
-- 卸货单
CREATE PROCEDURE RKDSql_Print @sv_id bigint AS
SELECT s.STORE_ID, s.CS, d.YS_GOODSNO, d.GOODSNO, d.IN_QTY, d.MARK_NO FROM store s JOIN storedetail d ON d.STORE_ID = s.STORE_ID WHERE s.STORE_ID = @sv_id ORDER BY d.PRE_ID
GO
-- 内部操作单
CREATE PROCEDURE InstorePrint_cmd @arg_id bigint AS
SELECT s.STORE_ID, s.WHS_CODE, d.PRE_ID, d.TRACK_ID, d.IN_QTY FROM store s JOIN storedetail d ON d.STORE_ID = s.STORE_ID WHERE s.STORE_ID = @arg_id ORDER BY d.PRE_ID
GO
-- 系统参数值
CREATE FUNCTION GetSysparaValue(@name varchar(50)) RETURNS varchar(200) AS
BEGIN RETURN (SELECT para_value FROM Sys_Para WHERE para_name = @name) END
GO
-- 计算每日库存费用：客户在期间内的库存数量记入 Day_StorageFee
CREATE PROCEDURE spComputeDayStorageFee @csno varchar(50), @bgdate varchar(20), @eddate varchar(20), @orgid bigint, @username varchar(50), @userid bigint AS
INSERT INTO Day_StorageFee (CsNo, BgDate, EdDate, Org_ID, Posted_Name, Posted_ID, Num)
SELECT @csno, @bgdate, @eddate, @orgid, @username, @userid, ISNULL(SUM(s.stock_num), 0) FROM storemate_stock s INNER JOIN std_cs cs ON s.stock_csid = cs.csid WHERE cs.csno = @csno AND CONVERT(varchar(10), s.STOCK_Time, 120) <= @eddate
GO
