CREATE TABLE IF NOT EXISTS lc_method (
    project TEXT NOT NULL,
    name TEXT NOT NULL,
    content TEXT NOT NULL,
    PRIMARY KEY (project, name)
);

CREATE TABLE IF NOT EXISTS ms_method (
    project TEXT NOT NULL,
    name TEXT NOT NULL,
    content TEXT NOT NULL,
    PRIMARY KEY (project, name)
);

CREATE TABLE IF NOT EXISTS quantitation_method (
    project TEXT NOT NULL,
    name TEXT NOT NULL,
    content TEXT NOT NULL,
    PRIMARY KEY (project, name)
);

CREATE TABLE IF NOT EXISTS quantitation_result (
    project TEXT NOT NULL,
    name TEXT NOT NULL,
    content TEXT NOT NULL,
    PRIMARY KEY (project, name)
);

CREATE TABLE IF NOT EXISTS template_batch (
    project TEXT NOT NULL,
    name TEXT NOT NULL,
    content TEXT NOT NULL,
    PRIMARY KEY (project, name)
);

CREATE TABLE IF NOT EXISTS run_batch (
    project TEXT NOT NULL,
    name TEXT NOT NULL,
    content TEXT NOT NULL,
    PRIMARY KEY (project, name)
);

CREATE TABLE IF NOT EXISTS sample_data_header (
    id BIGSERIAL PRIMARY KEY,
    project TEXT NOT NULL,
    batch_name TEXT,
    name TEXT NOT NULL,
    unique_name TEXT NOT NULL,
    sample_guid UUID NOT NULL,
    acquisition_type TEXT NOT NULL,
    content TEXT
);

CREATE TABLE IF NOT EXISTS sample_data (
    id BIGSERIAL PRIMARY KEY,
    sample_data_header_id BIGINT REFERENCES sample_data_header (id),
    project TEXT NOT NULL,
    batch_name TEXT,
    name TEXT NOT NULL,
    header_name TEXT,
    unique_name TEXT NOT NULL,
    device_name TEXT,
    sample_guid UUID NOT NULL,
    content BYTEA
);
