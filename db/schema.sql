-- StoreLogic database: the tables, views and procedures the classes use, only the columns they name.
-- Plain SQL Server DDL; batches are separated by GO lines.

-- 表编号（BaseOp.GetTableId）
CREATE TABLE Sys_TableId (table_name varchar(128) NOT NULL PRIMARY KEY, max_id bigint NOT NULL)
-- 系统参数（BaseOp.GetSysparaValue）
CREATE TABLE Sys_Para (para_name varchar(50) NOT NULL PRIMARY KEY, para_value varchar(200))

-- 组织、部门、用户
CREATE TABLE tb_Comp (comp_id bigint NOT NULL PRIMARY KEY, comp_code varchar(20), comp_name varchar(100))
CREATE TABLE tb_dept (dept_id varchar(50) NOT NULL PRIMARY KEY, dept_code varchar(20), dept_name varchar(100))
CREATE TABLE Tb_Muserinfo (u_code varchar(50) NOT NULL PRIMARY KEY, u_name varchar(50))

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
CREATE TABLE StorageData (stotid bigint NOT NULL PRIMARY KEY, trackid bigint, lockreason int)
